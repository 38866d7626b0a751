/*
 * Finds which cameras sharing the same serial number as a given camera record to each of that
 * device's storage configurations. GetStorageConfigurationsAsync gathers the storage
 * configurations, the recording action rules and the device parameters.
 * BuildStorageConfigurationDictionary then walks every configuration and keeps the cameras whose
 * motion action rule records to that configuration's disk, as decided by IsCameraConnectedToDisk.
 * A camera counts as linked to a disk only through an action rule whose name matches the one the
 * name builder gives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class StorageConfigurationRetriever : IStorageConfigurationRetriever
    {
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly IActionRuleService actionRuleService;
        private readonly ICameraService cameraService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IDeviceParametersCache parametersCache;

        public StorageConfigurationRetriever(
            IStorageConfigurationService storageConfigurationService, 
            IActionRuleService actionRuleService, 
            ICameraService cameraService, 
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder, 
            IDeviceParametersCache parametersCache)
        {
            this.storageConfigurationService = storageConfigurationService;
            this.actionRuleService = actionRuleService;
            this.cameraService = cameraService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.parametersCache = parametersCache;
        }

        public async Task<IDictionary<Devices.Storage.StorageConfiguration, IList<Camera>>> GetStorageConfigurationsAsync(Camera camera)
        {
            // The three fetches run one after another, and none of them can be cancelled because
            // each gets CancellationToken.None.
            var storageConfigurations = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera.ToVapixDevice(), CancellationToken.None);
            var parameters = await parametersCache.GetParametersAsync(camera.Id);
            // Cameras with the camera's serial number are treated as views or ports of one
            // physical device. This query and the next one stay deferred, so both run again, and
            // ToVapixCamera is called again, for each storage configuration.
            var camerasSameSerial = cameraService.Cameras.Where(c => c.SerialNumber == camera.SerialNumber);
            var vapixCameraSameSerial = camerasSameSerial.Select(c => c.ToVapixCamera(parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice));

            return BuildStorageConfigurationDictionary(storageConfigurations, vapixCameraSameSerial, actionRules, camerasSameSerial);
        }

        private IDictionary<Devices.Storage.StorageConfiguration, IList<Camera>> BuildStorageConfigurationDictionary(
            IEnumerable<Devices.Storage.StorageConfiguration> storageConfigurations,
            IEnumerable<VapixCamera> vapixCameraSameSerial,
            IReadOnlyList<Telvonex.Vapix.ActionRules.ActionRule> actionRules,
            IEnumerable<Camera> camerasSameSerial)
        {
            var storages = new Dictionary<Devices.Storage.StorageConfiguration, IList<Camera>>();
            foreach (var storageConfig in storageConfigurations)
            {
                // Each matching VapixCamera is mapped back to its Camera by video source index,
                // and First throws if none matches. ToList fixes the result so the dictionary
                // holds a list rather than a query.
                var cams = GetCamerasConnectedToDisk(vapixCameraSameSerial, actionRules, storageConfig.DiskId)
                    .Select(vapixCamera => camerasSameSerial.First(c => c.VideoSourceIndex == vapixCamera.VideoSourceIndex))
                    .ToList();
                // Add throws if two configurations compare equal as keys. A configuration that no
                // camera records to still gets an entry, with an empty list.
                storages.Add(storageConfig, cams);
            }

            return storages;
        }

        private IEnumerable<VapixCamera> GetCamerasConnectedToDisk(IEnumerable<VapixCamera> camerasSameSerial, IEnumerable<Telvonex.Vapix.ActionRules.ActionRule> actionRules, string diskId)
        {
            return camerasSameSerial.Where(camera => IsCameraConnectedToDisk(camera, diskId, actionRules));
        }

        private bool IsCameraConnectedToDisk(VapixCamera camera, string diskId, IEnumerable<Telvonex.Vapix.ActionRules.ActionRule> actionRules)
        {
            var actionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);
            var actions = actionRules.Where(actionRule => actionRule.Name == actionRuleName)
                .Select(actionRule => actionRule.Action);

            // Either of the two local-storage record action types links the camera to the disk
            // when its StorageId equals the disk id. Other action types are ignored.
            return actions.OfType<RecordToLocalStorage>().Any(action => action.StorageId == diskId) ||
                   actions.OfType<RecordToLocalStorageUnlimited>().Any(action => action.StorageId == diskId);
        }
    }
}
