namespace CameraCompanion.Components.Configuration.Cameras
{
    using System;

    using Telvonex.Core.Contracts;

    using CameraCompanion.Cameras;

    /// <summary>
    /// Parameters needed to create a camera view model.
    /// </summary>
    public class CameraConfigurationViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraConfigurationViewModelParameters"/> class.
        /// </summary>
        /// <param name="camera">Camera.</param>
        /// <param name="selectAction">Called when camera clicked.</param>
        /// <param name="concurrentRecordingsWarnAction">If too many profiles are recorded at the same time this action is called when selected.</param>
        /// <param name="statusUpdatedAction">Called when the status is updated.</param>
        public CameraConfigurationViewModelParameters(
            Camera camera, 
            Action<ICameraConfigurationViewModel> selectAction,
            Action<Camera> concurrentRecordingsWarnAction,
            Action statusUpdatedAction)
        {
            // Camera, selectAction and concurrentRecordingsWarnAction are required.
            // statusUpdatedAction is not checked, so code invoking StatusUpdatedAction must allow
            // for null.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(selectAction);
            Parameter.RequiresNotNull(concurrentRecordingsWarnAction);

            // The values are set only here. The private setters keep them fixed for callers
            // outside this class.
            this.Camera = camera;
            this.SelectAction = selectAction;
            this.ConcurrentRecordingsWarnAction = concurrentRecordingsWarnAction;
            this.StatusUpdatedAction = statusUpdatedAction;
        }

        /// <summary>
        /// Gets the camera.
        /// </summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Gets the camera select action.
        /// </summary>
        public Action<ICameraConfigurationViewModel> SelectAction { get; private set; }

        /// <summary>
        /// Gets the action used if there are too many profiles recording.
        /// </summary>
        public Action<Camera> ConcurrentRecordingsWarnAction { get; private set; }

        /// <summary>
        /// Gets the action called when the status is updated.
        /// </summary>
        public Action StatusUpdatedAction { get; private set; }
    }
}
