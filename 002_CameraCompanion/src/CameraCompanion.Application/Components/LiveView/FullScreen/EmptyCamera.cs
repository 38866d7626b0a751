namespace CameraCompanion.Components.LiveView.FullScreen
{
    using System;
    using System.Net;
    using Services.Components.Cameras;
    using Properties;

    /// <summary>
    /// A camera for use when none has been selected for full-screen 
    /// </summary>
    public class EmptyCamera : Camera
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyCamera"/> class.
        /// </summary>
        public EmptyCamera()
            : base(new CameraId(Guid.Empty), Resources.FullScreen_CameraSelection_NoCamera, "Address", 80, "SerialNumber", new NetworkCredential(), 0)
        {
        }
    }
}
