namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Keeps the computer and its display awake (no sleep, no screen saver) while the full screen shows video.
    /// </summary>
    internal interface IPowerModeService
    {
        void PreventSleepMode();

        void ResumeDefaultMode();
    }
}
