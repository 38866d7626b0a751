/*
 * Bundles a camera with its motion-detection configuration for a configuration dialog, refusing
 * null for either at construction.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd2
{
    using Services.Components.Cameras;
    using Services.Components.MotionDetection.Vmd2;
    using Telvonex.Core.Contracts;

    public class Vmd2ConfigDialogParameters
    {
        #region Constructors
        public Vmd2ConfigDialogParameters(Camera camera, Vmd2Configuration vmd21Configuration)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(vmd21Configuration, "Vmd2Configuration");

            this.Camera = camera;
            this.Vmd21Configuration = vmd21Configuration;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Both properties are set only in the constructor, so consumers see fixed, non-null
        /// values.
        /// </summary>
        public Camera Camera { get; private set; }
        public Vmd2Configuration Vmd21Configuration { get; private set; }
        #endregion
    }
}
