using System.Collections.Generic;
using System.Collections.ObjectModel;
using Services.Components.Cameras;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Camera thumbnail strip used by the recordings view. The mutating methods take Camera models,
    /// while Cameras exposes IItemPlaybackControlViewModel items; being an ObservableCollection
    /// lets bound views follow adds, removals and reorders. Unlike its sibling interfaces, it does
    /// not extend IViewModelBase.
    /// </summary>
    public interface ICameraSelectionControlViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether to show video streaming in thumbnails.
        /// </summary>
        bool ShowVideoInThumbnails { get; set; }
        /// <summary>
        /// Gets the cameras.
        /// </summary>
        ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; }
        /// <summary>
        /// Gets or sets the selected camera.
        /// </summary>
        IItemPlaybackControlViewModel SelectedCamera { get; set; }

        /// <summary>
        /// Adds the cameras.
        /// </summary>
        /// <param name="camerasToAdd">The cameras to add.</param>
        void AddCameras(IEnumerable<Camera> camerasToAdd);
        /// <summary>
        /// Removes the cameras.
        /// </summary>
        /// <param name="camerasToRemove">The cameras to remove.</param>
        void RemoveCameras(IEnumerable<Camera> camerasToRemove);
        /// <summary>
        /// Updates the cameras.
        /// </summary>
        /// <param name="camerasToUpdate">The cameras to update.</param>
        void UpdateCameras(IEnumerable<Camera> camerasToUpdate);
        /// <summary>
        /// Reorders the cameras.
        /// </summary>
        /// <param name="reorderedCameras">The reordered cameras.</param>
        void ReorderCameras(IEnumerable<Camera> reorderedCameras);
    }
}
