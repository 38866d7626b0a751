/*
 * Builds the cells of the full-screen split grid. SplitControlViewModelParameters carries the
 * commands, the grid size and the previously selected cell, and checks them when it is created.
 * The view model fills SplitItems in its constructor and again on every ChangeStreamQuality call.
 * Each fill clears the collection and rebuilds it from the cameras the settings service returns
 * for the same fixed rows and columns. Every cell gets one stream quality, chosen from the grid
 * size and the prefer-higher-quality setting, and shares the same commands object.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.Joystick;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    internal class SplitControlViewModelParameters
    {
        public SplitControlViewModelParameters(
            FullScreenWindowCommands commands, 
            int currentRows, 
            int currentColumns,
            ISplitItemControlViewModel selectedItem)
        {
            // Rows and columns must each be at least 1. The selected item is not checked and may
            // be null.
            Parameter.RequiresNotNull(commands, _ => commands);
            Parameter.Requires(currentRows > 0, _ => "rows cannot be less than 1");
            Parameter.Requires(currentColumns > 0, _ => "columns cannot be less than 1");
            
            Commands = commands;
            CurrentRows = currentRows;
            CurrentColumns = currentColumns;
            SelectedItem = selectedItem;
        }
        
        public FullScreenWindowCommands Commands { get; private set; }
        
        public int CurrentRows { get; private set; }
        
        public int CurrentColumns { get; private set; }

        public ISplitItemControlViewModel SelectedItem { get; private set; }
    }

    internal class SplitControlViewModel : ViewModelBase, ISplitControlViewModel
    {
        /// <summary>
        /// At most this many camera cells are created, even if the settings service returns more
        /// cameras.
        /// </summary>
        private const int MaxNumberOfCameras = 25;
        private readonly FullScreenWindowCommands fullScreenCommands;
        private readonly Func<SplitItemParameters, ISplitItemControlViewModel> splitItemControlProvider;
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly ICameraJoystickService cameraJoystickService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        /// <summary>
        /// The grid size is fixed for the life of this instance, so every rebuild uses the same
        /// rows and columns.
        /// </summary>
        private readonly int currentRows;
        private readonly int currentColumns;

        public SplitControlViewModel(
            SplitControlViewModelParameters splitControlViewModelParameters,
            Func<SplitItemParameters, ISplitItemControlViewModel> splitItemProvider,
            IFullScreenSettingsService fullScreenSettingsService,
            ICameraJoystickService cameraJoystickService, 
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
        {
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.cameraJoystickService = cameraJoystickService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            fullScreenCommands = splitControlViewModelParameters.Commands;
            splitItemControlProvider = splitItemProvider;
            currentColumns = splitControlViewModelParameters.CurrentColumns;
            currentRows = splitControlViewModelParameters.CurrentRows;
            SplitItems = new ObservableCollection<ISplitItemControlViewModel>();

            // The cells are built right away, so SplitItems is filled before any caller sees the
            // instance.
            CreateSplitItems(splitControlViewModelParameters.SelectedItem);
        }

        public ObservableCollection<ISplitItemControlViewModel> SplitItems { get; private set; }
        
        public ISplitItemControlViewModel SelectedItem
        {
            get => Get<ISplitItemControlViewModel>();

            set => Set(value);
        }

        /// <summary>
        /// This only updates cells that exist now. Cells created by a later rebuild don't get the
        /// flag from this method.
        /// </summary>
        public void ChangeStretchMode(bool isStretching)
        {
            foreach (var splitItem in SplitItems)
            {
                splitItem.IsStretchingVideo = isStretching;
            }
        }
        
        /// <inheritdoc/> 
        public void ChangeStreamQuality()
        {
            // Passing the current selection lets the single-cell layout keep showing the selected
            // camera. GetQuality reads the setting again during the rebuild.
            CreateSplitItems(SelectedItem);
        }

        private void CreateSplitItems(ISplitItemControlViewModel selectedItem)
        {
            Log.Debug("Create split items, rows:{0}, columns:{1}", currentRows, currentColumns);
            
            // Clearing first makes a rebuild replace the cells instead of adding to them.
            SplitItems.Clear();

            var cameras = fullScreenSettingsService.GetCameras(currentRows, currentColumns);
            var quality = GetQuality(currentRows, currentColumns);

            // With one camera and one row, only a single cell is made and no placeholders are
            // added. Its camera comes from the previous selection if there was one, otherwise from
            // the list. This path returns before the joystick call below.
            if (cameras.Count() == 1 && currentRows == 1)
            {
                var camera = selectedItem == null ? cameras.First() : selectedItem.Camera;
                
                SplitItems.Add(splitItemControlProvider.Invoke(new SplitItemParameters(quality, fullScreenCommands, camera)));
                return;
            }

            foreach (var camera in cameras.Take(MaxNumberOfCameras))
            {
                SplitItems.Add(splitItemControlProvider.Invoke(new SplitItemParameters(quality, fullScreenCommands, camera)));
            }

            // Fills the rest of the grid with empty cells that have no initial camera. For
            // example, 2 rows × 3 columns with 4 cameras gives 2 empty cells. If there are at
            // least as many cameras as cells, the loop does not run.
            for (var i = 0; i < (currentRows * currentColumns) - cameras.Count(); i++)
            {
                SplitItems.Add(splitItemControlProvider.Invoke(new SplitItemParameters(quality, fullScreenCommands)));
            }

            cameraJoystickService.DeactivateJoystickSetCamera();
        }

        /// <summary>
        /// Quality is High only when the grid has at most four cells and the higher-quality setting
        /// is on. For example, 2×2 with the setting on gives High, 2×3 always gives Low, and 1×1
        /// with the setting off gives Low.
        /// </summary>
        private StreamProfileQuality GetQuality(int rows, int columns)
        {
            var isManyVideoCells = MoreThanFourCameraCells(rows, columns);
            
            if (!isManyVideoCells && !IsLowQualityDesired())
            {
                return StreamProfileQuality.High;
            }
            
            return StreamProfileQuality.Low;
        }

        private bool IsLowQualityDesired() => !preferHigherQualityVideoSetting.Value;

        private static bool MoreThanFourCameraCells(int rows, int columns) => (rows * columns) > 4;
    }
}
