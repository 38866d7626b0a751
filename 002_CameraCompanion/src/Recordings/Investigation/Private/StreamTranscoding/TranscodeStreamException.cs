using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding
{
    /// <summary>
    /// The frames of a recording could not be turned into images: the recording could not be read, or its video
    /// could not be decoded.
    /// </summary>
    internal class TranscodeStreamException : Exception
    {
        public TranscodeStreamException(string message)
            : base(message)
        {
        }

        public TranscodeStreamException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
