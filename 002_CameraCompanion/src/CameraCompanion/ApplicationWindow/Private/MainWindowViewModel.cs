/*
 * View model for the main window. It holds the content being shown and the window's position, size
 * and state, saving and restoring them through a settings object. On construction it reads the
 * saved geometry and discards it if the window would be too small or lie too far outside the
 * virtual screen. Only a maximized or normal state is restored. Setting CurrentContent updates the
 * menu button view model and raises change notification for all properties, as site and site-name
 * changes also do, so bound values such as Title and IsShowingWorkspaces are re-read.
 */
namespace CameraCompanion.ApplicationWindow.Private
{
    using System;
    using System.Windows;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.ApplicationWindow.Menu;
    using CameraCompanion.Components.ApplicationWindow;
    using CameraCompanion.Common.UI.ConsistentDialogs;
    using CameraCompanion.Sites;
    using global::Common.KeyboardManagement;
    using Telvonex.Core.Logging;
    using global::Common.Settings;

    internal class MainWindowViewModel : ExtendedWindowViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// A saved window edge may lie up to 50 pixels beyond the matching virtual-screen edge
        /// before the saved geometry is discarded.
        /// </summary>
        private const int MaxPixelsOutsideScreen = 50;
        /// <summary>
        /// Saved sizes below these minimums cause the whole saved geometry to be discarded.
        /// </summary>
        private const int MinPixelsWindowHeight = 250;
        private const int MinPixelsWindowWidth = 350;

        private readonly IScreenParameters screenParameters;
        private readonly ITitleService titleService;
        private readonly IMainWindowPropertiesSetting mainWindowPropertiesSetting;

        public MainWindowViewModel(
            ITitleService titleService,
            IMainWindowPropertiesSetting mainWindowPropertiesSetting,
            IScreenParameters screenParameters,
            ISiteService siteService,
            ISiteListSettingService siteListSettingService,
            IGlobalKeyboardService globalKeyboardService,
            Func<Func<global::Common.Help.HelpId>, IMenuButtonControlViewModel> menuButtonViewModelProvider)
        {
            this.titleService = titleService;
            this.mainWindowPropertiesSetting = mainWindowPropertiesSetting;
            this.screenParameters = screenParameters;

            globalKeyboardService.RegisterMainWindow(this);
            // The help-id function reads CurrentContent each time help is requested, so it follows
            // whatever content is shown at that moment.
            this.MenuButtonControlViewModel = menuButtonViewModelProvider(() => this.CurrentContent.HelpId);

            // Notifying all properties makes bindings re-read Title from the title service after a
            // site or site-name change.
            siteListSettingService.SiteNameChanged += (o, e) => this.NotifyAllPropertiesChanged();
            siteService.CurrentSiteChanged += (o, e) => this.NotifyAllPropertiesChanged();

            // Runs last, because it needs the settings object and screen parameters assigned
            // above.
            this.LoadAdjustProperties();
        }

        public string Title
        {
            get { return this.titleService.Title; }
        }

        /// <summary>
        /// Stored on the menu button view model, so MenuButtonControlViewModel must exist before
        /// this is set; the constructor creates it.
        /// </summary>
        public Action ShowSignInPageAction
        {
            get { return this.MenuButtonControlViewModel.ShowSignInPageAction; }

            set { this.MenuButtonControlViewModel.ShowSignInPageAction = value; }
        }

        public double Top
        {
            get { return this.Get<double>("Top"); }
            set { this.Set(value, "Top"); }
        }

        public double Left
        {
            get { return this.Get<double>("Left"); }
            set { this.Set(value, "Left"); }
        }

        public double Height
        {
            get { return this.Get<double>("Height"); }
            // Ignored unless the state is Normal, so a maximized window's size never replaces the
            // last normal-state size that gets saved.
            set
            {
                if (this.State == WindowState.Normal)
                {
                    this.Set(value, "Height");
                }
            }
        }

        public double Width
        {
            get { return this.Get<double>("Width"); }
            set
            {
                if (this.State == WindowState.Normal)
                {
                    this.Set(value, "Width");
                }
            }
        }

        public bool IsShowingWorkspaces
        {
            get { return this.CurrentContent is Components.Workspace.IWorkspaceContainerControlViewModel; }
        }

        public IMenuButtonControlViewModel MenuButtonControlViewModel { get; private set; }

        public IMainWindowContent CurrentContent
        {
            get { return this.Get<IMainWindowContent>("CurrentContent"); }
            set
            {
                // The menu button is updated before notifications are raised, so it already has
                // the new content when bound properties are re-read.
                this.Set(value, "CurrentContent");
                this.MenuButtonControlViewModel.CurrentContent = value;
                this.NotifyAllPropertiesChanged();
            }
        }

        public void SaveMainWindowProperties()
        {
            Log.Info("Saving the main window properties of the main window.");
            
            // Height and Width here are the last normal-state values, because their setters drop
            // sizes while the window is not normal.
            this.mainWindowPropertiesSetting.Value = new WindowPropertiesSerializable
            {
                    State =WindowStateConverter.ToStringFromWindowState(this.State),
                    Height = this.Height,
                    Width = this.Width,
                    Left = this.Left,
                    Top = this.Top
                };

            // The logged values are read back from the settings object after the assignment.
            Log.Info("Done saving window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}", this.mainWindowPropertiesSetting.Value.State, this.mainWindowPropertiesSetting.Value.Height, this.mainWindowPropertiesSetting.Value.Width, this.mainWindowPropertiesSetting.Value.Left, this.mainWindowPropertiesSetting.Value.Top);
        }

        protected override void ShowHelp()
        {
            this.MenuButtonControlViewModel.ShowHelpCommand.Execute(null);
        }

        private void LoadAdjustProperties()
        {
            Log.Info("Loading window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}", this.mainWindowPropertiesSetting.Value.State, this.mainWindowPropertiesSetting.Value.Height, this.mainWindowPropertiesSetting.Value.Width, this.mainWindowPropertiesSetting.Value.Left, this.mainWindowPropertiesSetting.Value.Top);

            // Height and Width are assigned before State is set below, so whether the setters
            // store them depends on the State held at this point.
            this.Top = this.mainWindowPropertiesSetting.Value.Top;
            this.Left = this.mainWindowPropertiesSetting.Value.Left;
            this.Height = this.mainWindowPropertiesSetting.Value.Height;
            this.Width = this.mainWindowPropertiesSetting.Value.Width;

            // Comparisons with NaN are false, so NaN values never trigger a reset in either check.
            var shouldResetPosition = this.CheckIfPositionsShouldRestore() || this.CheckIfSizeShouldRestore();
            if (shouldResetPosition)
            {
                Log.Info("Resetting window position");

                // All four values are replaced with NaN, not just the one that failed a check.
                this.Left = double.NaN;
                this.Top = double.NaN;
                this.Height = double.NaN;
                this.Width = double.NaN;
            }

            var restoredState = WindowStateConverter.ToWindowState(this.mainWindowPropertiesSetting.Value.State);
            // Any saved state other than Maximized, such as Minimized, comes back as Normal, so
            // the window never starts minimized.
            this.State = restoredState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        private bool CheckIfSizeShouldRestore()
        {
            // For example, a saved height of 200 is below 250 and discards the geometry even when
            // the width is acceptable.
            if (this.Height < MinPixelsWindowHeight || this.Width < MinPixelsWindowWidth)
            {
                return true;
            }

            return false;
        }

        private bool CheckIfPositionsShouldRestore()
        {
            // Each edge is checked the same way: a reset only if it passes the screen edge by more
            // than 50 pixels. With the virtual screen starting at left 0, Left -40 is kept while
            // Left -60 resets.
            if (this.Left < this.screenParameters.VirtualScreenLeft && Math.Abs(this.Left - this.screenParameters.VirtualScreenLeft) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            // With a virtual screen from 0 and 1920 wide, Left 1800 and Width 200 give a right
            // edge of 2000, 80 pixels over, so the position resets.
            var windowRight = this.Left + this.Width;
            var virtualScreenRight = this.screenParameters.VirtualScreenLeft + this.screenParameters.VirtualScreenWidth;
            if (windowRight > virtualScreenRight && Math.Abs(windowRight - virtualScreenRight) > MaxPixelsOutsideScreen)
            {
                return true;
            }


            // The top and bottom edges use the same 50-pixel tolerance against VirtualScreenTop
            // and VirtualScreenHeight.
            if (this.Top < this.screenParameters.VirtualScreenTop && Math.Abs(this.Top - this.screenParameters.VirtualScreenTop) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            var windowBottom = this.Top + this.Height;
            var virtualScreenBottom = this.screenParameters.VirtualScreenTop + this.screenParameters.VirtualScreenHeight;
            if (windowBottom > virtualScreenBottom && Math.Abs(windowBottom - virtualScreenBottom) > MaxPixelsOutsideScreen)
            {
                return true;
            }

           return false;
        }
    }
}
