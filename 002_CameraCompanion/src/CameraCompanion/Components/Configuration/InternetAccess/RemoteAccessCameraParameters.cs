/*
 * Bundles a camera with the callback to run on status changes, and rejects null for either
 * argument. Both values are set once in the constructor and exposed read-only.
 */
using System;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Acap;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    public class RemoteAccessCameraParameters
    {
        public RemoteAccessCameraParameters(Camera camera, Action<bool, bool, AcapStatus> notifyStatusChangedAction)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(notifyStatusChangedAction, "notifyStatusChangedAction");
            Camera = camera;
            NotifyStatusChangedAction = notifyStatusChangedAction;
        }

        public Camera Camera { get; private set; }

        /// <summary>
        /// Takes two flags and an AcapStatus; this class only stores it and never invokes it.
        /// </summary>
        public Action<bool, bool, AcapStatus> NotifyStatusChangedAction { get; private set; }
    }
}
