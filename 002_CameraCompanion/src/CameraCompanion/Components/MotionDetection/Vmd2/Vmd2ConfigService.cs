/*
 * Connects the dialog layer to the VMD2 service. For a given camera it builds a VapixDevice from
 * the camera's address, port and credentials, logs the request, and hands the reading or writing
 * of the VMD 2.1 configuration to the injected service. A read wraps the returned configuration
 * together with the camera into Vmd2ConfigDialogParameters for the dialog.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd2
{
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Services.Components.Cameras;
    using Services.Components.MotionDetection.Vmd2;

    internal class Vmd2ConfigService : IVmd2ConfigService
    {
        private readonly IVmd2Service vmd2Service;

        public Vmd2ConfigService(IVmd2Service vmd2Service)
        {
            this.vmd2Service = vmd2Service;
        }

        public async Task<Vmd2ConfigDialogParameters> RetrieveVmdConfigurationAsync(Camera camera, CancellationToken cancellationToken = new CancellationToken())
        {
            camera.RequiresNotNull(nameof(camera));

            var configuration = await GetVmdConfigurationAsync(camera, cancellationToken);
            
            return new Vmd2ConfigDialogParameters(camera, configuration);
        }

        /// <summary>
        /// The service's task is returned directly rather than awaited here, so this method adds no
        /// continuation of its own.
        /// </summary>
        public Task UpdateVmdConfigurationAsync(Camera camera, Vmd2Configuration configuration, CancellationToken cancellationToken = new CancellationToken())
        {
            camera.RequiresNotNull(nameof(camera));
            configuration.RequiresNotNull(nameof(configuration));
            
            Log.Info("Updating VMD 2.1 configuration on camera {0}", camera);
            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);

            return vmd2Service.UpdateConfigurationAsync(device, configuration, cancellationToken);
        }
        
        private Task<Vmd2Configuration> GetVmdConfigurationAsync(Camera camera, CancellationToken cancellationToken)
        {
            Log.Info("Retrieving VMD 2.1 configuration for camera {0}", camera);
            // A new device object is built on every call, so this class keeps no connection state
            // between reads and writes.
            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);

            return vmd2Service.GetConfigurationAsync(device, cancellationToken);
        }
    }
}
