// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.HelpViewer): the help viewer's view model, the help page it shows.
using System;
using Telvonex.UI.Mvvm;

namespace Telvonex.UI.Controls.HelpViewer
{
    public class HelpDialogViewModel : WindowViewModelBase, IHelpDialogViewModel
    {
        public HelpDialogViewModel(HelpDialogParameters parameters)
        {
            Load(parameters);
        }

        /// <summary>The help page shown.</summary>
        public Uri Source
        {
            get { return Get<Uri>(); }
            private set { Set(value); }
        }

        public string Title
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        /// <summary>Shows the page of the parameters in the open viewer.</summary>
        public void Load(HelpDialogParameters parameters)
        {
            Source = parameters.Source;
            Title = parameters.Title;
        }
    }
}
