// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.HelpViewer): the help viewer window, its parameters and view model contract.
using System;
using System.Windows;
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

    public class HelpDialog : Window
    {
    }
}
