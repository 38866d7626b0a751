/*
 * Uses one Rx Subject both as the sink (IDataRateObserver) and as the source (IObservableDataRate)
 * of VideoDataRate values. Each value passed to OnNext reaches the observers subscribed at that
 * moment; later subscribers do not receive earlier values. After OnError or OnCompleted the
 * subject ends, and after Dispose further calls throw ObjectDisposedException.
 */
using System;
using System.Reactive.Subjects;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    [SingleInstance]
    internal class DataRateSubject : IDisposable, IObservableDataRate, IDataRateObserver
    {
        private readonly Subject<VideoDataRate> bitrateSubject = new Subject<VideoDataRate>();

        public IDisposable Subscribe(IObserver<VideoDataRate> observer)
        {
            return bitrateSubject.Subscribe(observer);
        }

        public void OnNext(VideoDataRate value)
        {
            bitrateSubject.OnNext(value);
        }

        public void OnError(Exception error)
        {
            bitrateSubject.OnError(error);
        }

        public void OnCompleted()
        {
            bitrateSubject.OnCompleted();
        }

        public void Dispose()
        {
            bitrateSubject.Dispose();
        }
    }
}
