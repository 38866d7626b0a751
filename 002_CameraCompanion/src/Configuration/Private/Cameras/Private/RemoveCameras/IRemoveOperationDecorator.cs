namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    /// <summary>
    /// Wraps the removal of a camera in the steps that the chosen options ask for.
    /// </summary>
    internal interface IRemoveOperationDecorator
    {
        IRemoveCameraOperation DecorateWithSpecifiedOptions(IRemoveCameraOperation removeCameraOperation, RemoveCameraOptions removeCameraOptions);
    }
}
