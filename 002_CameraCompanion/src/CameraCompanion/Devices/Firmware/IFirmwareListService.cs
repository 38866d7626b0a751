using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Firmware;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// Takes the cameras chosen for update and returns products, not cameras.
    /// </summary>
    public interface IFirmwareListService
    {
        /// <summary>The products (models) among the cameras that the maker offers newer firmware for.</summary>
        Task<IEnumerable<Product>> GetUpdateableProductsAsync(IList<WizardCamera> camerasForUpdate, CancellationToken ct);
    }
}
