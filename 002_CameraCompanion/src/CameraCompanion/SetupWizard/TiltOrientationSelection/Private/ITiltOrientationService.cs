/*
 * From a set of wizard cameras, asynchronously returns TiltOrientationDevice items for the devices
 * whose tilt orientation is unset.
 */
namespace CameraCompanion.SetupWizard.TiltOrientationSelection.Private
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface ITiltOrientationService
    {
        Task<IEnumerable<TiltOrientationDevice>> GetUnsetDevicesAsync(IEnumerable<WizardCamera> cameras, CancellationToken ct);
    }
}
