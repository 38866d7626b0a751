namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Returns an int code, so there is no null result for an unavailable location.
    /// </summary>
    internal interface ILocationService
    {
        /// <summary>
        /// Gets a code identifying the user location.
        /// 
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/dd318124(v=vs.85).aspx
        /// </summary>
        /// <returns>The location code</returns>
        int GetCurrentLocation();
    }
}
