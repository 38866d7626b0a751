/*
 * Single-instance service that runs a cancellable recording search over a date-time interval and
 * exposes a SearchStarted event.
 */
using System;
using System.Threading;
using Telvonex.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings
{
    [SingleInstance]
    public interface IRecordingService
    {
        event EventHandler<SearchStartedEventArgs> SearchStarted;

        void Search(DateTimeInterval searchInterval, CancellationToken ct);
    }
}
