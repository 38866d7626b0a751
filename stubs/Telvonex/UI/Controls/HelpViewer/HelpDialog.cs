// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.HelpViewer): the help viewer window, its parameters and view model contract.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telvonex.UI.Themes;
using Telvonex.UI.Mvvm;

namespace Telvonex.UI.Controls.HelpViewer
{
    public class HelpDialogParameters
    {
        public HelpDialogParameters(Uri source, string localizationPath, string contentsFile, string title, bool showNavigation, double navigationWidth)
        {
            Source = source;
            LocalizationPath = localizationPath;
            ContentsFile = contentsFile;
            Title = title;
            ShowNavigation = showNavigation;
            NavigationWidth = navigationWidth;
        }

        public Uri Source { get; private set; }

        public string LocalizationPath { get; private set; }

        public string ContentsFile { get; private set; }

        public string Title { get; private set; }

        public bool ShowNavigation { get; private set; }

        public double NavigationWidth { get; private set; }
    }

    public interface IHelpDialogViewModel : IWindowViewModelBase
    {
        void Load(HelpDialogParameters parameters);
    }

    /// <summary>
    /// The help viewer window: its title and the page of its view model's source, in the help viewer's theme.
    /// </summary>
    public class HelpDialog : Window
    {
        public HelpDialog()
        {
            Width = 800;
            Height = 600;
            if (HelpViewerResourcesExtension.Theme != null)
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = HelpViewerResourcesExtension.Theme });
            }

            var browser = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
            browser.SetBinding(Frame.SourceProperty, new Binding("Source"));
            SetBinding(TitleProperty, new Binding("Title"));
            Content = browser;
        }
    }
}
