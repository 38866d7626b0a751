using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the recording settings for a camera.
    /// </summary>
    public interface IRecordingSettingsViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to edit the continuous recording profile.
        /// </summary>
        ICommand ContinuousSettingsCommand { get; }

        /// <summary>
        /// Gets a command to edit the motion recording profile.
        /// </summary>
        ICommand MotionSettingsCommand { get; }

        /// <summary>
        /// Gets the motion resolution.
        /// </summary>
        string MotionResolution { get; }

        /// <summary>
        /// Gets the motion frame rate.
        /// </summary>
        string MotionFrameRate { get; }

        /// <summary>
        /// Gets the continuous resolution.
        /// </summary>
        string ContinuousResolution { get; }

        /// <summary>
        /// Gets the continuous framerate.
        /// </summary>
        string ContinuousFrameRate { get; }

        /// <summary>
        /// Gets whether the continuous recording checkbox is ticked or not.
        /// </summary>
        bool IsContinuousTicked { get; }

        /// <summary>
        /// Gets whether the motion recording checkbox is ticked or not.
        /// </summary>
        bool IsMotionTicked { get; }

        /// <summary>
        /// Gets or sets whether the continuous recording checkbox is active or not.
        /// </summary>
        bool IsContinuousActive { get; set; }

        /// <summary>
        /// Gets or sets whether the motion recording checkbox is active or not.
        /// </summary>
        bool IsMotionActive { get; set; }

        /// <summary>
        /// Gets whether this view model is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets the current scheduled rules for continuous recording.
        /// </summary>
        string CurrentContinuousSchedules { get; }

        /// <summary>
        /// Gets the current scheduled rules for motion recording.
        /// </summary>
        string CurrentMotionSchedules { get; }

        /// <summary>
        /// Gets the visibility of the individual settings.
        /// </summary>
        Visibility RecordingSettingsVisibility { get; }

        /// <summary>
        /// Gets the visibility of the invalid continuous profile icon.
        /// </summary>
        Visibility ContinuousInactiveVisibility { get; }

        /// <summary>
        /// Gets the visibility of the invalid motion profile icon.
        /// </summary>
        Visibility MotionInactiveVisibility { get; }

        /// <summary>
        /// Gets the visibility of the individual settings.
        /// </summary>
        Visibility ContinuousSettingsVisibility { get; }

        /// <summary>
        /// Gets the visibility of the individual settings.
        /// </summary>
        Visibility MotionSettingsVisibility { get; }

        /// <summary>
        /// Gets an enumeration of the enabled action rule names for this camera.
        /// </summary>
        IEnumerable<string> EnabledActionRuleNames { get; }

        /// <summary>
        /// Gets a description of what the profile for continuous recording contains.
        /// </summary>
        string ContinuousProfileDescription { get; }

        /// <summary>
        /// Gets a description of what the profile for motion recording contains.
        /// </summary>
        string MotionProfileDescription { get; }

        /// <summary>
        /// Gets the visibility of the recording details.
        /// </summary>
        Visibility RecordingDetailsVisibility { get; }

        /// <summary>
        /// Updates the view model with information from the camera.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the new recording settings for the camera.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
