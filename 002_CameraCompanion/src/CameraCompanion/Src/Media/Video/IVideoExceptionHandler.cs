/*
 * Maps a video exception, or an invalid operation exception, to the ActualState error value to
 * show.
 */
using System;
using LantaRia;

namespace CameraCompanion.Media.Video
{
    internal interface IVideoExceptionHandler
    {
        ActualState GetErrorStateForException(TelvonexVideoException videoException);
        ActualState GetErrorStateForException(InvalidOperationException exception);
    }
}
