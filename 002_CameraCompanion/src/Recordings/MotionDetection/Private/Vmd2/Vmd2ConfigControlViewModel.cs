/*
 * Connects a stored Vmd2Configuration to the polygon overlay editor and reads the edited polygons
 * back out. OnLoaded converts the stored PointF areas to WPF points and seeds the overlay with
 * them. When no exclude points exist, it seeds a default square exclude polygon and keeps it
 * hidden, so the user can still switch one on. VmdConfiguration builds a fresh configuration from
 * the overlay's current polygons and leaves out the exclude polygon while it is hidden. Load and
 * unload subscribe and unsubscribe the overlay's point-limit events, which show information
 * message boxes through the view service. The constructor's configuration is read only in
 * OnLoaded, so edits leave this class only through VmdConfiguration.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core.Contracts;
    using Telvonex.UI;
    using Telvonex.UI.Controls.PolygonOverlay;
    using Telvonex.UI.Mvvm;

    using MotionDetection.Vmd2;

    using Properties;


    /// <inheritdoc />
    internal class Vmd2ConfigControlViewModel : ViewModelBase, IVmd2ConfigControlViewModel
    {
        /// <summary>
        ///     The view service.
        /// </summary>
        private readonly IViewService viewService;

        /// <summary>
        ///     The vMD overlay control view model.
        /// </summary>
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;

        /// <summary>
        ///     The vmd 2 configuration.
        /// </summary>
        private readonly Vmd2Configuration vmd2Configuration;

        /// <summary>
        ///     The default exclude area.
        /// </summary>
        private static readonly IEnumerable<Point> DefaultExcludeArea =
            new List<Point> { new Point(-0.5, 0.5), new Point(0.5, 0.5), new Point(0.5, -0.5), new Point(-0.5, -0.5) };

        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ConfigControlViewModel" /> class.
        /// </summary>
        /// <param name="vmd2Configuration">
        ///     The VMD 2 configuration.
        /// </param>
        /// <param name="viewService">The view service.</param>
        /// <param name="polygonOverlayControlViewModel">The polygon overlay control view model.</param>
        public Vmd2ConfigControlViewModel(
            Vmd2Configuration vmd2Configuration, 
            IViewService viewService, 
            IPolygonOverlayControlViewModel polygonOverlayControlViewModel)
        {
            // Only the configuration is checked here; a null view service or overlay would fail
            // later, when OnLoaded or a handler uses it.
            Parameter.RequiresNotNull(vmd2Configuration, nameof(vmd2Configuration));

            this.vmd2Configuration = vmd2Configuration;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
        }

        /// <inheritdoc />
        public IViewModelBase OverlayControlViewModel => this.polygonOverlayControlViewModel;

        /// <inheritdoc />
        public bool IsExcludeAreaVisible
        {
            get
            {
                // The value is kept in the base class property store under this property's name.
                return this.Get<bool>(nameof(this.IsExcludeAreaVisible));
            }

            set
            {
                // The overlay is updated before Set stores the value and raises the change, so the
                // visible exclude polygon and this flag stay in step; VmdConfiguration reads the
                // overlay's flag, not this property.
                this.polygonOverlayControlViewModel.IsExcludePolygonVisible = value;
                Set(value, nameof(this.IsExcludeAreaVisible));
            }
        }

        /// <inheritdoc />
        public ICommand RemoveSelectedPointCommand
        {
            get
            {
                // Passes the overlay's own command through, so removing a point is handled
                // entirely by the overlay.
                return this.polygonOverlayControlViewModel.RemoveSelectedPointCommand;
            }
        }

        /// <summary>
        ///     Gets the VMD configuration.
        /// </summary>
        /// <value>
        ///     The VMD configuration.
        /// </value>
        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                // A hidden exclude polygon still holds points (at least the default square), so
                // visibility rather than point count decides whether it is exported.
                if (this.polygonOverlayControlViewModel.IsExcludePolygonVisible)
                {
                    return new Vmd2Configuration(
                        polygonOverlayControlViewModel.IncludePolygon.ToPointF(), 
                        polygonOverlayControlViewModel.ExcludePolygon.ToPointF());
                }

                // With an empty exclude list, XmlBuilder writes no "Exclude Area" object and no
                // Exclude rule parameter.
                return new Vmd2Configuration(
                    polygonOverlayControlViewModel.IncludePolygon.ToPointF(), 
                    new List<System.Drawing.PointF>());
            }
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Both areas are converted here; ExcludeArea being empty is the only test used to
            // choose how the overlay is seeded.
            var excludeArea = this.vmd2Configuration.ExcludeArea.ToPoint();
            var includeArea = this.vmd2Configuration.IncludeArea.ToPoint();
            if (excludeArea.Any())
            {
                // Setting the property also makes the overlay's exclude polygon visible, as the
                // setter forwards the value.
                IsExcludeAreaVisible = true;
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, excludeArea);
            }
            else
            {
                IsExcludeAreaVisible = false;
                // The default exclude square has corners at (±0.5, ±0.5); it stays hidden, so it
                // is not exported unless the user shows it.
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, DefaultExcludeArea);
            }

            // Handlers are attached on every load and removed in OnUnloaded; without that pairing,
            // repeated loads would show each message more than once.
            this.polygonOverlayControlViewModel.ReachedMaxPointLimit += this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit += this.ShowReachedMinPointLimitMessage;
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.polygonOverlayControlViewModel.ReachedMaxPointLimit -= this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit -= this.ShowReachedMinPointLimitMessage;
        }

        /// <summary>
        ///     Shows the reached max point limit message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ShowReachedMaxPointLimitMessage(object sender, System.EventArgs e)
        {
            // The message box is owned by this view model and only informs the user; the overlay
            // itself enforces the point limit.
            this.viewService.ShowMessageBox(
                this, 
                Resources.VmdDialog_MaximalNumberOfPoints, 
                Resources.VmdDialog_Title, 
                MessageBoxButton.OK, 
                MessageBoxImage.Information);
        }

        /// <summary>
        ///     Shows the reached min point limit message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ShowReachedMinPointLimitMessage(object sender, System.EventArgs e)
        {
            this.viewService.ShowMessageBox(
                this, 
                Resources.VmdDialog_MinimalNumberOfPoints, 
                Resources.VmdDialog_Title, 
                MessageBoxButton.OK, 
                MessageBoxImage.Information);
        }
    }
}
