using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// A helper class to handle the complex handling of assigning multiple cameras to multiple SD cards
    /// </summary>
    internal class SDCardAssignmentService : ISDCardAssignmentService
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IDeviceParamClient paramClient;

        /// <summary>
        /// Creates a new instance of the <see cref="SDCardAssignmentService"/> class
        /// </summary>
        /// <param name="scheduledRecordingService">Used to get default recording configurations for plugged in devices</param>
        /// <param name="paramClient">Used to get number of sources from the device</param>
        public SDCardAssignmentService(IScheduledRecordingService scheduledRecordingService, IDeviceParamClient paramClient)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.paramClient = paramClient;
        }

        /// <summary>
        /// Assign SD cards to certain cameras based on the assumption that one camera will use one SD card, with no SD card storing video from more than one camera
        /// if not enough SD cards are available, some cameras may not be assigned SD cards.
        /// This method does not support the assignment to SD cards if SD card repair should be needed
        /// </summary>
        /// <param name="sdCards">Sd cards to assign</param>
        /// <param name="camerasWithSameSerial">The group of cameras that have the same serial number as the currently inspected camera.
        /// This method will assign SD cards to these cameras</param>
        /// <param name="deviceActionRules">Current ActionRules from the inspected device</param>
        /// <param name="ct">Task cancellation token</param>
        /// <returns>A task that represents an asynchronous operation. The enumerable returned is in the same order as the cameras was provided</returns>
        public async Task<IEnumerable<WizardCamera>> AssignSDCardsAsync(IEnumerable<Disk> sdCards,
                                                                        IEnumerable<WizardCamera> camerasWithSameSerial,
                                                                        IEnumerable<ActionRule> deviceActionRules,
                                                                        CancellationToken ct)
        {
            // Without at least one assignable card the usage dictionary would be empty,
            // GetDiskWithLowestUsage would return null and indexing the dictionary with it would
            // throw.
            Parameter.Requires(sdCards.All(card => card.IsSDCard));
            Parameter.Requires(sdCards.Any(d => d.IsAssignableSDCard()));

            // First throws on an empty group. The source count is read from the first camera only,
            // because all cameras in the group share one serial number.
            var firstWizardCamera = camerasWithSameSerial.First();
            int sourceCount = await GetNumberOfVideoSourcesAsync(firstWizardCamera.ToVapixDevice(), ct);

            var usableSDCards = sdCards.Where(d => d.IsAssignableSDCard()).ToList();

            // Each usable card starts at zero and gains one for every source whose existing
            // recording rule already points at it.
            var numberOfCamerasPerUsableSDCard = GetNumberOfCamerasForEachSdCard(usableSDCards, firstWizardCamera.IsMultiplePortDevice, firstWizardCamera.IsMultipleViewDevice, deviceActionRules, sourceCount);

            int maximumAllowedCameras = MaximumAllowedCameras(sdCards, sourceCount, usableSDCards);

            // Sets StorageToUse on the camera objects themselves, so the input sequence is what
            // gets returned.
            AssignCamerasToDisks(camerasWithSameSerial, numberOfCamerasPerUsableSDCard, maximumAllowedCameras);

            return camerasWithSameSerial; // in same order as the cameras was provided
        }

        /// <summary>
        /// Assign SD cards to certain cameras based on the assumption that one camera will use one SD card, with no SD card storing video from more than one camera
        /// if not enough SD cards are available, some cameras may not be assigned SD cards.
        /// This method does support repair of SD cards.
        /// </summary>
        /// <param name="storageConfigurations">The current list of storage configurations.
        /// Dictionary key is the configuration of the storage and the value is the cameras saving video to the SD card.
        /// This method will assign SD cards to the cameras in the list</param>
        /// <param name="camerasSameSerial">All cameras with the same serial number as the inspected camera</param>
        /// <param name="maximumCamerasOnCard">The maximum number of cameras allowed to share one SD card</param>
        public void AssignSDCards(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations, IEnumerable<Camera> camerasSameSerial, int maximumCamerasOnCard)
        {
            // Except uses the default equality of Camera. Cameras already listed under any
            // configuration are never added again.
            var camerasInStorageConfigurations = storageConfigurations.Values.SelectMany(cameraList => cameraList);
            var cameras = camerasSameSerial.Except(camerasInStorageConfigurations)
                                           .OrderBy(cam => cam.VideoSourceIndex).ToList();

            // Left lazy on purpose, because every Any and First re-runs the query. A card that has
            // just reached maximumCamerasOnCard drops out, and the order is rebuilt from the new
            // counts. Materialising it would keep adding to the same card. Cards that can be
            // repaired automatically come first, then the one with the fewest cameras.
            var orderedStorages = storageConfigurations.Where(kv => kv.Value.Count < maximumCamerasOnCard)
                                                       .OrderByDescending(kv => kv.Key.CanBeRepairedAutomatically())
                                                       .ThenBy(kv => kv.Value.Count)
                                                       .Select(kv => kv.Value);

            foreach (var camera in cameras)
            {
                // Once every card is full, the remaining cameras stay unassigned.
                if (!orderedStorages.Any()) break;

                orderedStorages.First().Add(camera);
            }
        }

        /// <summary>
        /// If some cards are not usable, the limit scales with the usable share, rounded up. For
        /// example, 4 sources with 2 of 3 cards usable gives ceil(4 * 2/3) = 3. When all cards are
        /// usable the limit is the source count.
        /// </summary>
        private static int MaximumAllowedCameras(IEnumerable<Disk> sdCards, int sourceCount, IEnumerable<Disk> usableSDCards)
        {
            int maximumAllowedCameras = sourceCount;
            if (usableSDCards.Count() < sdCards.Count())
            {
                // The float cast avoids integer division, which would give 0 whenever some card is
                // unusable.
                var repairedCardsRatio = (float)usableSDCards.Count() / sdCards.Count();
                maximumAllowedCameras = (int)Math.Ceiling(sourceCount * repairedCardsRatio);
            }
            return maximumAllowedCameras;
        }

        private Dictionary<Disk, int> GetNumberOfCamerasForEachSdCard(IEnumerable<Disk> usableSDCards,
                                                                      bool isMultiplePortDevice,
                                                                      bool isMultipleViewDevice,
                                                                      IEnumerable<ActionRule> deviceActionRules,
                                                                      int sourceCount)
        {
            var numberOfCamerasPerUsableSDCard = new Dictionary<Disk, int>();
            foreach (Disk card in usableSDCards)
            {
                numberOfCamerasPerUsableSDCard[card] = 0;
            }

            for (int sourceIndex = 0; sourceIndex < sourceCount; sourceIndex++)
            {
                IEnumerable<ScheduledRecordConfiguration> recordingConfigurations = scheduledRecordingService
                    .ParseActionRulesToRecordConfigurations(deviceActionRules,
                        sourceIndex, isMultiplePortDevice, isMultipleViewDevice);

                // The first configuration whose storage id matches a usable card wins. A source
                // matching no card is not counted.
                var defaultUsableCard = TryGetFirstUsableSDDisk(usableSDCards, recordingConfigurations);
                if (defaultUsableCard != null)
                {
                    numberOfCamerasPerUsableSDCard[defaultUsableCard]++;
                }
            }

            return numberOfCamerasPerUsableSDCard;
        }

        private static Disk TryGetFirstUsableSDDisk(IEnumerable<Disk> usableSDCards, IEnumerable<ScheduledRecordConfiguration> configurations)
        {
            foreach (var scheduledRecordConfiguration in configurations)
            {
                var disk = usableSDCards.FirstOrDefault(d => d.Id == scheduledRecordConfiguration.StorageId);
                if (disk != null)
                {
                    return disk;
                }
            }

            return null;
        }

        private static void AssignCamerasToDisks(IEnumerable<WizardCamera> camerasWithSameSerial, Dictionary<Disk, int> sdCardUsage, int maximumAllowedCameras)
        {
            foreach (var camera in camerasWithSameSerial)
            {
                // The sum includes usage found in the existing rules, so a card already in use
                // reduces how many cameras get assigned here.
                if (maximumAllowedCameras <= sdCardUsage.Values.Sum())
                {
                    break;
                }

                // Installed cameras keep their current storage and are not counted.
                if (camera.IsAlreadyInstalled)
                {
                    continue;
                }

                // Always picks the least used card, which spreads the cameras evenly across cards.
                Disk diskWithLowestUsage = GetDiskWithLowestUsage(sdCardUsage);
                camera.StorageToUse = diskWithLowestUsage;
                sdCardUsage[diskWithLowestUsage]++;
            }
        }

        private static Disk GetDiskWithLowestUsage(Dictionary<Disk, int> sdCardUsage)
        {
            // -1 marks that no disk has been seen yet. Counts are never negative.
            int lowestUsageCount = -1;
            Disk diskWithLowestUsageCount = null;

            foreach (var disk in sdCardUsage.Keys)
            {
                int usageCount = sdCardUsage[disk];
                // Zero is the lowest possible count, so the search can stop. Ties go to the first
                // disk in dictionary order.
                if (usageCount == 0)
                {
                    return disk;
                }

                if (lowestUsageCount < 0 || usageCount < lowestUsageCount)
                {
                    lowestUsageCount = usageCount;
                    diskWithLowestUsageCount = disk;
                }
            }

            return diskWithLowestUsageCount;
        }

        private async Task<int> GetNumberOfVideoSourcesAsync(VapixDevice device, CancellationToken ct)
        {
            try
            {
                var parameters = await paramClient.GetParametersAsync(device, new[] { Telvonex.Vapix.Parameters.ImageSource.NbrOfSources }, ct);
                int sourceCount;
                // A failed parse leaves 0, which the check below rejects like any non-positive
                // count.
                int.TryParse(parameters[Telvonex.Vapix.Parameters.ImageSource.NbrOfSources], out sourceCount);
                if (sourceCount > 0)
                {
                    return sourceCount;
                }
                var errorMessage = string.Format("Invalid video source count: {0}", Telvonex.Vapix.Parameters.ImageSource.NbrOfSources);
                Log.Error(errorMessage);
                // Thrown as VapixException so the handler below logs it and callers see it like a
                // device failure.
                throw new VapixException(errorMessage, null);
            }
            catch (VapixException e)
            {
                Log.Error("Failed to get number of video sources from device. {0}, {1}", device, e);
                // A bare throw keeps the stack trace. Other exception types, including
                // cancellation, pass through without this log.
                throw;
            }
        }
    }
}
