namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    /// <summary>
    /// Switches the sequence to its next item each item duration once started.
    /// </summary>
    internal interface ISequenceTimer
    {
        void Start();

        void Stop();
    }
}
