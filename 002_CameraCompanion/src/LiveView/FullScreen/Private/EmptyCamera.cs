/*
 * Defines a placeholder Camera, named by the no-camera resource text, that fills split slots whose
 * saved camera no longer exists.
 */
using System;
using System.Net;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class EmptyCamera : Camera
    {
        public EmptyCamera() : base(new CameraId(Guid.Empty), Properties.Resources.FullScreen_CameraSelection_NoCamera,
            "Address", 80, "SerialNumber", new NetworkCredential(), 0)
        {
        }
    }
}
