/*
 * Backs the polygon-based VMD 2.1 configuration dialog. It takes a camera and its stored
 * Vmd2Configuration from the parameters, and gets a live camera view model from the supplied
 * factory with alarm subscription off. The polygons are loaded in OnLoaded rather than in the
 * constructor: OnLoaded converts the stored include and exclude point lists into WPF points and
 * hands both lists to the polygon overlay. OnLoaded also attaches message boxes to the overlay's
 * point-limit events, and OnUnloaded removes the same handlers, so the two calls must stay paired.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd2
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Controls.PolygonOverlay;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.Help;
    using CameraCompanion.Components.LiveView;
    using CameraCompanion.Controls;
    using CameraCompanion.Properties;
    using Services.Components.Cameras;
    using Services.Components.MotionDetection.Vmd2;
    using Point = System.Windows.Point;

    public class Vmd2ConfigDialogViewModel : HelpEnabledDialogViewModelBase, IVmd2ConfigDialogViewModel
    {
        /// <summary>
        /// Fallback exclude polygon, a square of side 1 centred on the origin, used when the stored
        /// configuration has no exclude points.
        /// </summary>
        private static readonly IEnumerable<Point> DefaultExcludeArea = new List<Point>(new[]
        {
            new Point(-0.5, 0.5),
            new Point(0.5, 0.5),
            new Point(0.5, -0.5),
            new Point(-0.5, -0.5)
        });
        private readonly Camera camera;
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;
        private readonly Vmd2Configuration vmd21Configuration;
        private readonly IVmd2ConfigCameraControlViewModel vmd2ConfigCameraControlViewModel;
        private readonly ICommand removePointCommand;
        private readonly IViewService viewService;
        
        public Vmd2ConfigDialogViewModel(Vmd2ConfigDialogParameters parameters, IPolygonOverlayControlViewModel polygonOverlayControlViewModel, IViewService viewService, IHelpService helpService, Func<CameraControlViewModelParameters, IVmd2ConfigCameraControlViewModel> viewModelProvider) 
            : base(HelpId.Vmd2Dialog, helpService)
        {
            parameters.RequiresNotNull(nameof(parameters));
            parameters.Camera.RequiresNotNull("camera");
            parameters.Vmd21Configuration.RequiresNotNull("Vmd2Configuration");

            this.vmd21Configuration = parameters.Vmd21Configuration;
            this.camera = parameters.Camera;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
            // The overlay's own remove-selected-point command is exposed directly, so removing a
            // point runs inside the overlay view model.
            this.removePointCommand = polygonOverlayControlViewModel.RemoveSelectedPointCommand;
            this.vmd2ConfigCameraControlViewModel = viewModelProvider(new CameraControlViewModelParameters(camera, isSubscribeToAlarms: false));
        }
        
        public IVmd2ConfigCameraControlViewModel Vmd2ConfigCameraControlViewModel => vmd2ConfigCameraControlViewModel;

        public IPolygonOverlayControlViewModel PolygonOverlayControlViewModel => polygonOverlayControlViewModel;

        public ICommand RemovePointCommand => removePointCommand;

        public override void OnLoaded()
        {
            base.OnLoaded();

            var excludeArea = ConvertPoints(vmd21Configuration.ExcludeArea);
            var includeArea = ConvertPoints(vmd21Configuration.IncludeArea);

            // An empty stored exclude list means there is no exclude area. The polygon is hidden
            // but still seeded with DefaultExcludeArea, so the overlay has a shape to show if the
            // exclude polygon is made visible later.
            if (excludeArea.Any())
            {
                polygonOverlayControlViewModel.InitializePolygons(includeArea, excludeArea);
                PolygonOverlayControlViewModel.IsExcludePolygonVisible = true;
            }
            else
            {
                PolygonOverlayControlViewModel.IsExcludePolygonVisible = false;
                PolygonOverlayControlViewModel.InitializePolygons(includeArea, DefaultExcludeArea);
            }
            
            // The handlers are added on every load. Without the matching removals in OnUnloaded, a
            // second load would attach them twice and each message would appear twice.
            polygonOverlayControlViewModel.ReachedMaxPointLimit += this.ShowReachedMaxPointLimitMessage;
            polygonOverlayControlViewModel.ReachedMinPointLimit += this.ShowReachedMinPointLimitMessage;
            
            NotifyAllPropertiesChanged();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            polygonOverlayControlViewModel.ReachedMaxPointLimit -= this.ShowReachedMaxPointLimitMessage;
            polygonOverlayControlViewModel.ReachedMinPointLimit -= this.ShowReachedMinPointLimitMessage;
        }

        private void ShowReachedMaxPointLimitMessage(object sender, EventArgs e)
        {
            viewService.ShowMessageBox(this, Resources.VmdConfigDialogViewModel_MaximalNumberOfPoints, Resources.VmdConfigDialogViewModel_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        
        private void ShowReachedMinPointLimitMessage(object sender, EventArgs e)
        {
            viewService.ShowMessageBox(this, Resources.VmdConfigDialogViewModel_MinimalNumberOfPoints, Resources.VmdConfigDialogViewModel_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        
        /// <summary>
        /// Select is deferred, so every enumeration of the result, including the Any check in
        /// OnLoaded, builds the points again from the source sequence.
        /// </summary>
        private static IEnumerable<Point> ConvertPoints(IEnumerable<PointF> includePolygon)
        {
            return includePolygon.Select(p => new Point(p.X, p.Y));
        }
    }
}
