/*
 * Holds a camera and a status callback that takes two flags and an AcapStatus. Both are passed to
 * Parameter.RequiresNotNull before being stored. Because the setters are private, only the
 * constructor assigns them, so both stay the same for the object's lifetime.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.Core.Contracts.Private;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Acap;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessCameraParameters
    {
        public RemoteAccessCameraParameters(
            Camera camera,
            Action<bool, bool, AcapStatus> notifyStatusChangedAction)
        {
            Parameter.RequiresNotNull(camera, default(DummyParameter));
            Parameter.RequiresNotNull(notifyStatusChangedAction, default(DummyParameter));

            Camera = camera;
            NotifyStatusChangedAction = notifyStatusChangedAction;
        }

        public Camera Camera { get; private set; }

        public Action<bool, bool, AcapStatus> NotifyStatusChangedAction { get; private set; }
    }
}
