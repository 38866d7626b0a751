using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Shares the SD cards of a device with several video sources among its cameras.
    /// </summary>
    public interface ISDCardAssignmentService
    {
        Task<IEnumerable<WizardCamera>> AssignSDCardsAsync(IEnumerable<Disk> sdCards, IEnumerable<WizardCamera> camerasWithSameSerial,
            IEnumerable<ActionRule> deviceActionRules, CancellationToken ct);

        void AssignSDCards(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations, IEnumerable<Camera> camerasSameSerial, int maximumCamerasOnCard);
    }
}
