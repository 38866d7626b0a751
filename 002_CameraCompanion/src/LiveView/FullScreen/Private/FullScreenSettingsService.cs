/*
 * Works out the full-screen split size and which cameras fill it, backed by two persisted
 * settings: one holds a list of per-size camera layouts and the other holds the last used [rows,
 * columns] pair. The default size comes from that pair, where 0 in either slot means the size is
 * derived from the current camera count. GetCameras prefers a saved layout for the requested size
 * and otherwise takes cameras straight from the camera service. SaveSplitConfiguration replaces
 * the layout for that size and records the size, so the next DefaultSplitRows and
 * DefaultSplitColumns read it back.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class FullScreenSettingsService : IFullScreenSettingsService
    {
        /// <summary>
        /// Upper bound for the dynamic size only; values read from the stored split size are
        /// returned as they are.
        /// </summary>
        private const int MaxSplitSize = 5;
        private readonly ICameraService cameraService;
        private readonly IFullScreenSplitSetting fullScreenSplitSetting;
        private readonly IDefaultFullScreenSplitSizeSetting splitSizeSetting;

        /// <summary>
        /// Initializes a new instance of the <see cref="FullScreenSettingsService"/> class.
        /// </summary>
        /// <param name="cameraService">The camera service.</param>
        /// <param name="fullScreenSplitSetting">The full screen split setting.</param>
        /// <param name="splitSizeSetting">The split size setting.</param>
        public FullScreenSettingsService(
            ICameraService cameraService,
            IFullScreenSplitSetting fullScreenSplitSetting,
            IDefaultFullScreenSplitSizeSetting splitSizeSetting)
        {
            Parameter.RequiresNotNull(cameraService, "cameraService");
            Parameter.RequiresNotNull(fullScreenSplitSetting, "fullScreenSplitSetting");
            Parameter.RequiresNotNull(splitSizeSetting, "splitSizeSetting");
            this.cameraService = cameraService;
            this.fullScreenSplitSetting = fullScreenSplitSetting;
            this.splitSizeSetting = splitSizeSetting;
        }

        /// <summary>
        /// Gets the default number of split rows.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public int DefaultSplitRows
        {
            // Index 0 of the stored pair is rows and index 1 is columns, matching the array
            // written in SaveSplitConfiguration.
            get { return splitSizeSetting.Value[0] == 0 ? DynamicSize : splitSizeSetting.Value[0]; }
        }

        /// <summary>
        /// Gets the default number of split columns.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public int DefaultSplitColumns
        {
            get { return splitSizeSetting.Value[1] == 0 ? DynamicSize : splitSizeSetting.Value[1]; }
        }

        private int DynamicSize
        {
            get
            {
                int cameraCount = cameraService.Cameras.Count;
                // Gives the smallest square grid that holds every camera, capped at MaxSplitSize:
                // 7 cameras gives ceil(2.65) = 3, 30 cameras gives 6 capped to 5, and no cameras
                // gives 1.
                return cameraCount == 0 ? 1 : System.Math.Min((int)System.Math.Ceiling(System.Math.Sqrt(cameraCount)), MaxSplitSize);
            }
        }   

        /// <summary>
        /// Gets the cameras.
        /// </summary>
        /// <param name="rows">The rows.</param>
        /// <param name="columns">The columns.</param>
        /// <returns>The cameras for the split.</returns>
        public IEnumerable<Camera> GetCameras(int rows, int columns)
        {
            Parameter.Requires(rows > 0, "rows");
            Parameter.Requires(columns > 0, "columns");

            IEnumerable<Camera> storedCameras = GetStoredCameras(rows, columns);
            // A saved layout with no camera ids yields an empty result and falls through to the
            // camera service.
            if (storedCameras.Any())
            {
                return storedCameras;
            }

            // For example, a 2 by 3 split has 6 slots: with 10 cameras the first 6 are returned,
            // and with 4 cameras all 4 are returned, fewer than the slots.
            if (cameraService.Cameras.Count >= rows * columns)
            {
                return cameraService.Cameras.Take(rows * columns).ToList();
            }

            return cameraService.Cameras;
        }

        public void SaveSplitConfiguration(IEnumerable<Camera> cameras, int rows, int columns)
        {
            Parameter.RequiresNotNull(cameras, "cameras");
            Parameter.Requires(cameras.Any(), "cameras");
            Parameter.Requires(rows > 0, "rows");
            Parameter.Requires(columns > 0, "columns");

            // Entries are copied into a new list, so the removal and addition below do not alter
            // the list object held by the setting's current value before the new value is
            // assigned.
            SerializableList<Split.SplitConfiguration> configurationSettings =
                GetSplitConfigurationForSafeModify();

            // Only the first layout with the same rows and columns is removed; the new one is
            // appended at the end.
            int index = configurationSettings.List.IndexOf(config => config.Rows == rows && config.Columns == columns);
            if (index >= 0)
            {
                configurationSettings.List.RemoveAt(index); // Remove existing configuration for modification
            }

            configurationSettings.List.Add(new Split.SplitConfiguration(cameras.Select(camera => camera.Id), rows, columns));

            fullScreenSplitSetting.Value = configurationSettings;
            splitSizeSetting.Value = new[]{rows, columns}; // Store latest split size
        }

        private IEnumerable<Camera> GetStoredCameras(int rows, int columns)
        {
            Split.SplitConfiguration splitConfiguration = fullScreenSplitSetting.Value.List.FirstOrDefault(
                config => config.Rows == rows && config.Columns == columns);
            if (splitConfiguration != null)
            {
                IList<Camera> splitCameras = new List<Camera>();
                foreach (var id in splitConfiguration.CameraIds.List)
                {
                    // Ids whose camera is no longer in the camera service become an EmptyCamera,
                    // so each saved slot keeps its position in the returned order.
                    Camera existingCamera = cameraService.Cameras.FirstOrDefault(existing => existing.Id == new CameraId(id));
                    if (existingCamera == null)
                    {
                        existingCamera = new EmptyCamera();
                    }
                    splitCameras.Add(existingCamera);
                }
                return splitCameras;
            }
            return new List<Camera>();
        }

        private SerializableList<Split.SplitConfiguration> GetSplitConfigurationForSafeModify()
        {
            var result = new SerializableList<Split.SplitConfiguration> {List = new List<Split.SplitConfiguration>()};
            foreach (Split.SplitConfiguration config in fullScreenSplitSetting.Value.List)
            {
                result.List.Add(config);
            }
            return result;
        }
    }
}
