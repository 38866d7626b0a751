/*
 * Forwards ProfileData from callers of the observer side to every subscriber of the observable
 * side, through one shared Rx Subject. After an error or completion the subject is replaced, so
 * later publishes and subscriptions use a fresh stream.
 */
using System;
using System.Reactive.Subjects;

using Telvonex.Core.DependencyInjection;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;


namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
    [SingleInstance]
    internal class ProfileSettingsSubject : IProfileSettingsObserver, IObservableProfileSettings
    {
        private Subject<ProfileData> profileDataSubject = new Subject<ProfileData>();

        public void OnNext(ProfileData value)
        {
            this.profileDataSubject.OnNext(value);
        }


        public void OnError(Exception error)
        {
            this.profileDataSubject.OnError(error);

            // Without this swap the relay would stay terminated: a finished Subject only passes
            // the termination on to new subscribers and ignores further values.
            this.profileDataSubject = new Subject<ProfileData>();
        }

        public void OnCompleted()
        {
            this.profileDataSubject.OnCompleted();

            this.profileDataSubject = new Subject<ProfileData>();
        }    

        public IDisposable Subscribe(IObserver<ProfileData> observer)
        {
            return this.profileDataSubject.Subscribe(observer);
        }

        public void Dispose()
        {
            this.profileDataSubject.Dispose();
        }
    }
}
