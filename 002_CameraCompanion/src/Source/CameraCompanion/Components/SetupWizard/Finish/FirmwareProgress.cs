/*
 * Pairs a camera model name, fixed at construction, with a settable firmware download progress
 * record for that model.
 */
using Telvonex.Web.Net;

namespace CameraCompanion.Components.SetupWizard.Finish
{
    public class FirmwareProgress
    {
        public FirmwareProgress(string model)
        {
            Model = model;
        }

        public string Model { get; private set; }

        public DownloadTaskProgress DownloadInfo { get; set; }
    }
}
