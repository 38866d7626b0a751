/*
 * Holds selection flags and visibilities for video motion, PIR motion and custom triggers, plus a
 * command that shows the VMD dialog. GetSelectedRecordingType turns the current selection into a
 * RecordingType.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Telvonex.UI.Mvvm;

using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.Profiles.MotionSelection;

public interface IMotionSelectionControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    ICommand DisplayVmdDialogCommand { get; }

    bool IsVideoMotionSelected { get; set; }

    bool IsPirMotionSelected { get; set; }

    bool IsCustomTriggerSelected { get; set; }

    Visibility VideoMotionSelectionVisibility { get; }

    Visibility PirMotionSelectionVisibility { get; }

    Visibility CustomTriggerSelectionVisibility { get; }

    RecordingType GetSelectedRecordingType();
}
