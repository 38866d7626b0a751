using System;
using LantaRia;
using Telvonex.Core.Logging;

namespace CameraCompanion.Media.Video.Private
{
    internal class VideoExceptionHandler : IVideoExceptionHandler
    {
        // VFW_E_NO_AUDIO_HARDWARE: no sound device to play the audio on.
        private const int NoAudioHardware = unchecked((int)0x80040256);

        // VFW_E_CANNOT_CONNECT: no decoder takes the stream.
        private const int CannotConnect = unchecked((int)0x80040217);

        // REGDB_E_CLASSNOTREG: a DirectShow filter is not installed.
        private const int ClassNotRegistered = unchecked((int)0x80040154);

        // The facility of the Direct3D errors (D3DERR_*).
        private const int Direct3DFacility = 0x876;

        public ActualState GetErrorStateForException(TelvonexVideoException videoException)
        {
            Log.Info("Video error 0x{0:X8}: {1}", videoException.HResult, videoException.Message);

            switch (videoException.HResult)
            {
                case NoAudioHardware:
                    return ActualState.NoAudioHardware;

                case CannotConnect:
                    return ActualState.DecoderError;

                case ClassNotRegistered:
                    return ActualState.MediaComponentError;
            }

            if (((videoException.HResult >> 16) & 0x1FFF) == Direct3DFacility)
            {
                return ActualState.RenderingError;
            }

            return ActualState.ConnectionError;
        }

        // The element throws it when it is not ready to open a video (not loaded).
        public ActualState GetErrorStateForException(InvalidOperationException exception)
        {
            Log.Info("Video not ready: {0}", exception.Message);

            return ActualState.NotReady;
        }
    }
}
