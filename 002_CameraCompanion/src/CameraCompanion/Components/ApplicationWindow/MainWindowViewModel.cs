/*
 * View model for the main window, holding its content, title and geometry. At construction it
 * restores the saved position and size, discarding all four values when an edge lies more than 50
 * pixels outside the virtual screen or the size is under 350 by 250, and it opens either Maximized
 * or Normal. Setting CurrentContent passes the content on to the help button view model and
 * refreshes every binding, as does any title change. Height and Width only change while the state
 * is Normal, which keeps the restorable size that ApplicationService saves.
 */
using System;
using System.Windows;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Help;
using CameraCompanion.Components.Workspace;
using Core.Components.Settings;
using Services.Components.Sites;

namespace CameraCompanion.Components.ApplicationWindow
{
    public class MainWindowViewModel : ExtendedWindowViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// Pixels by which a saved window edge may lie outside the virtual screen before the saved
        /// geometry is discarded.
        /// </summary>
        private const int MaxPixelsOutsideScreen = 50;
        /// <summary>
        /// Saved sizes below these minimums are discarded.
        /// </summary>
        private const int MinPixelsWindowHeight  = 250;
        private const int MinPixelsWindowWidth   = 350;
        
        private readonly IScreenParameters screenParameters;
        private readonly ITitleService titleService;        
        private readonly IMainWindowPropertiesSetting mainWindowPropertiesSetting;

        public MainWindowViewModel(ITitleService titleService,                                    
                                   IMainWindowPropertiesSetting mainWindowPropertiesSetting,
                                   IScreenParameters screenParameters, 
                                   Func<Func<HelpId>,IHelpButtonControlViewModel> helpButtonViewModelProvider)
        {
            this.titleService = titleService;            
            this.mainWindowPropertiesSetting = mainWindowPropertiesSetting;
            this.screenParameters = screenParameters;            

            // The help view model gets a callback instead of a value, so each request reads the
            // help id of whatever content is current at that moment.
            HelpButtonControlViewModel = helpButtonViewModelProvider.Invoke(() => CurrentContent.HelpId);
            // A title change refreshes every bound property, Title among them.
            this.titleService.TitleChanged += (sender, e) => NotifyAllPropertiesChanged();
            
            // Runs in the constructor, so geometry is restored before ApplicationService shows the
            // window.
            LoadAdjustProperties();

        }

        public string Title
        {
            get { return titleService.Title; }
        }

        public Action ShowSignInPageAction
        {
            get { return HelpButtonControlViewModel.ShowSignInPageAction; }
            set { HelpButtonControlViewModel.ShowSignInPageAction = value; }
        }

        public double Top
        {
            get { return Get<double>(); }
            set { Set(value); }
        }
        public double Left
        {
            get { return Get<double>(); }
            set { Set(value); }
        }


        public double Height
        {
            get { return Get<double>(); }
            set
            {
                // While State is not Normal the assignment is dropped, so maximizing never
                // overwrites the restorable size.
                if (State == WindowState.Normal)
                {
                    Set(value);
                }
            }
        }

        public double Width
        {
            get { return Get<double>(); }
            set
            {
                if (State == WindowState.Normal)
                {
                    Set(value);
                }
            }
        }

        public bool IsShowingWorkspaces
        {
            get { return CurrentContent is IWorkspaceContainerControlViewModel; }
        }

        public IHelpButtonControlViewModel HelpButtonControlViewModel { get; private set; }

        public IMainWindowContent CurrentContent
        {
            get { return Get<IMainWindowContent>(); }
            set
            {
                Set(value);
             
                // The help button view model is updated before listeners are told of the change.
                HelpButtonControlViewModel.CurrentContent = value;
                
                // This refreshes all bindings, including IsShowingWorkspaces, which depends on the
                // content's type.
                NotifyAllPropertiesChanged();
            }
        }

        protected override void ShowHelp()
        {
            // Forwards the window's help request to the help button's command, with no parameter.
            HelpButtonControlViewModel.ShowHelpCommand.Execute(null);
        }
       
        private void LoadAdjustProperties()
        {
            Log.Info("Loading window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}",
                     mainWindowPropertiesSetting.Value.State,
                     mainWindowPropertiesSetting.Value.Height,
                     mainWindowPropertiesSetting.Value.Width,
                     mainWindowPropertiesSetting.Value.Left,
                     mainWindowPropertiesSetting.Value.Top);
            // Height and Width pass through their setters, so the State guard applies to these
            // assignments too.
            Top = mainWindowPropertiesSetting.Value.Top;
            Left = mainWindowPropertiesSetting.Value.Left;
            Height = mainWindowPropertiesSetting.Value.Height;
            Width = mainWindowPropertiesSetting.Value.Width;

            // Either check resets geometry; the size check runs only if the position passes.
            // Example: with the virtual screen at Left 0, a saved Left of -60 lies 60 pixels
            // outside, more than 50, so all four values reset; -40 is kept.
            if (CheckIfPositionsShouldRestore() ||
                CheckIfSizeShouldRestore())
            {
                Log.Info("Resetting window position");
                // All four values are replaced together, so no partial saved geometry survives.
                Left = double.NaN;
                Top = double.NaN;
                Height = double.NaN;
                Width = double.NaN;
            }

            var state = WindowStateConverter.ToWindowState(mainWindowPropertiesSetting.Value.State);

            // Any saved state other than Maximized, Minimized included, restores as Normal, so the
            // window never opens minimized.
            State = state == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        private bool CheckIfSizeShouldRestore()
        { 
            // Example: a saved 240 by 800 window is under the 250 height minimum, so its geometry
            // is reset.
            if(Height < MinPixelsWindowHeight ||
               Width < MinPixelsWindowWidth)
            {   
                return true;
            }            

            return false;
        }

        private bool CheckIfPositionsShouldRestore()
        {
            // Each edge is tested on its own; the first condition fixes the sign, so Math.Abs
            // equals the overshoot past that edge.
            if (Left < screenParameters.VirtualScreenLeft &&
                Math.Abs(Left - screenParameters.VirtualScreenLeft) >MaxPixelsOutsideScreen)
            {   
                return true;
            }

            // Right edge: with Left 1800 and Width 200, totalWidth is 2000; against a screen right
            // edge of 1920 that is 80 over, so the geometry resets.
            var totalWidth= Left+Width;
            var total = screenParameters.VirtualScreenLeft+screenParameters.VirtualScreenWidth;
            if (totalWidth > total &&
                 Math.Abs(totalWidth - total) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            if (Top < screenParameters.VirtualScreenTop &&
                 Math.Abs(Top - screenParameters.VirtualScreenTop) > MaxPixelsOutsideScreen)
            {
                return true;
            }
            
            // The bottom edge is tested the same way, using Top plus Height against the screen's
            // top plus its height.
            var totalHeight = Top + Height; 
            var totalTop = screenParameters.VirtualScreenTop + screenParameters.VirtualScreenHeight;
            if (totalHeight > totalTop &&
                 Math.Abs(totalHeight - totalTop) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            return false;
        }        
    }
}
