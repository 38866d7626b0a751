namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Hides the mouse cursor over the full screen when the mouse has not moved for a while.
    /// </summary>
    internal interface IMouseCursorHandler
    {
        void StartHideCursorTimer();

        void StopHideCursorTimer();

        void ShowMouseCursor();

        bool IsTimerActive();
    }
}
