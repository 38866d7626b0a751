using System.Collections.ObjectModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    /// <summary>
    /// The cells of the full screen split, each showing a camera.
    /// </summary>
    internal interface ISplitControlViewModel : IViewModelBase
    {
        ObservableCollection<ISplitItemControlViewModel> SplitItems { get; }

        ISplitItemControlViewModel SelectedItem { get; set; }

        void ChangeStretchMode(bool isStretching);

        void ChangeStreamQuality();
    }
}
