/*
 * Starts the VMD3 application, named by the package file below, through the shared camera
 * application base service. When that start reports Ok, it asks the enabler to switch VMD3 on for
 * every video source of the device.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.UI;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using Common.FileSystem;
using CameraCompanion.Recordings.MotionDetection.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3ApplicationService : CameraApplicationService, IVmd3ApplicationService
    {
        private readonly IVmd3Enabler vmd3Enabler;

        public Vmd3ApplicationService(IApplicationClient applicationClient, IAssemblyResourceLoader assemblyResourceLoader, IVmd3Enabler vmd3Enabler)
            : base(applicationClient, assemblyResourceLoader)
        {
            this.vmd3Enabler = vmd3Enabler;
        }

        protected override string ApplicationName
        {
            get { return "VMD3"; }
        }

        protected override string FileName
        {
            get { return "TELVONEX_Video_Motion_Detection_3_1-1.eap"; }
        }

        protected async override Task<CameraApplicationStatus> StartApplicationAsync(VapixDevice device, CancellationToken ct)
        {
            var status = await base.StartApplicationAsync(device, ct);
            // Enabling runs only after a successful base start. A failed start returns its status
            // unchanged, and an enabler Error replaces the earlier Ok.
            if (status == CameraApplicationStatus.Ok)
            {
                status = await vmd3Enabler.EnableVmd3OnAllSourcesAsync(device, ct);
            }

            return status;
        }
    }
}
