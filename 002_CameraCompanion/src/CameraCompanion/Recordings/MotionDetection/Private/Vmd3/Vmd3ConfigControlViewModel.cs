/*
 * Backs the VMD3 configuration view by seeding a polygon overlay editor from a stored
 * configuration and rebuilding a configuration from the edited polygons. OnLoaded converts the
 * detection area and at most one exclude area to overlay points and subscribes to the overlay's
 * point-limit events, which OnUnloaded detaches again. Each of those events shows an information
 * message box. The VmdConfiguration getter reads the polygons back and copies the object size,
 * duration, distance and confirmation settings unchanged from the configuration given to the
 * constructor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.UI.Controls.PolygonOverlay;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using Point = System.Windows.Point;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3ConfigControlViewModel : ViewModelBase, IVmd3ConfigControlViewModel
    {
        private readonly IViewService viewService;
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;
        /// <summary>
        /// Supplies the starting polygons in OnLoaded and the non-area settings that
        /// VmdConfiguration carries over; nothing in this class modifies it.
        /// </summary>
        private readonly Vmd3Configuration vmd3Configuration;

        public Vmd3ConfigControlViewModel(Vmd3Configuration vmd3Configuration, IViewService viewService, IPolygonOverlayControlViewModel polygonOverlayControlViewModel)
        {
            Parameter.RequiresNotNull(vmd3Configuration);

            this.vmd3Configuration = vmd3Configuration;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
        }

        public IViewModelBase OverlayControlViewModel
        {
            get { return polygonOverlayControlViewModel; }
        }

        public bool IsExcludeAreaVisible
        {
            get { return Get<bool>(); }
            set
            {
                // The overlay flag is written before the value is stored, because the
                // VmdConfiguration getter reads the overlay's flag rather than this property and
                // must see the same state.
                polygonOverlayControlViewModel.IsExcludePolygonVisible = value;
                Set(value);
            }
        }

        public ICommand RemoveSelectedPointCommand
        {
            get { return polygonOverlayControlViewModel.RemoveSelectedPointCommand; }
        }

        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                // The result holds at most one exclude area. The list stays empty while the
                // exclude polygon is hidden, so a hidden polygon is dropped even if it was edited.
                var excludeAreas = new List<IEnumerable<PointF>>();

                if (polygonOverlayControlViewModel.IsExcludePolygonVisible)
                {
                    excludeAreas.Add(polygonOverlayControlViewModel.ExcludePolygon.ToPointF());
                }

                return new Vmd3Configuration(polygonOverlayControlViewModel.IncludePolygon.ToPointF(),
                                             excludeAreas, 
                                             vmd3Configuration.ObjectDuration,
                                             vmd3Configuration.ObjectWidth,
                                             vmd3Configuration.ObjectHeight,
                                             vmd3Configuration.TraveledDistance,
                                             vmd3Configuration.VisualConfirmation);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            var detectionArea = vmd3Configuration.DetectionArea.ToPoint();

            // Only the first stored exclude area is shown; any further ones never reach the
            // overlay and are absent from the configuration that VmdConfiguration builds.
            if (vmd3Configuration.ExcludeAreas.Any())
            {
                var excludeArea = vmd3Configuration.ExcludeAreas.First().ToPoint();
                IsExcludeAreaVisible = true;
                polygonOverlayControlViewModel.InitializePolygons(detectionArea, excludeArea);
            }
            else
            {
                IsExcludeAreaVisible = false;
                // With no stored exclude area the overlay still gets the hidden default square, so
                // switching IsExcludeAreaVisible on later has a polygon to show.
                polygonOverlayControlViewModel.InitializePolygons(detectionArea, DefaultExcludeArea);
            }

            polygonOverlayControlViewModel.ReachedMaxPointLimit += ShowReachedMaxPointLimitMessage;
            polygonOverlayControlViewModel.ReachedMinPointLimit += ShowReachedMinPointLimitMessage;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            polygonOverlayControlViewModel.ReachedMaxPointLimit -= ShowReachedMaxPointLimitMessage;
            polygonOverlayControlViewModel.ReachedMinPointLimit -= ShowReachedMinPointLimitMessage;
        }

        private void ShowReachedMaxPointLimitMessage(object sender, System.EventArgs e)
        {
            viewService.ShowMessageBox(this, Resources.VmdDialog_MaximalNumberOfPoints, Resources.VmdDialog_Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ShowReachedMinPointLimitMessage(object sender, System.EventArgs e)
        {
            viewService.ShowMessageBox(this, Resources.VmdDialog_MinimalNumberOfPoints, Resources.VmdDialog_Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Square of side 1 centred on the origin, with corners at plus or minus 0.5 on each axis,
        /// used only as the hidden starting exclude polygon.
        /// </summary>
        private static readonly IEnumerable<Point> DefaultExcludeArea = new List<Point>
		{
			new Point(-0.5, 0.5),
			new Point(0.5, 0.5),
			new Point(0.5, -0.5),
			new Point(-0.5, -0.5)
		};
	}
}
