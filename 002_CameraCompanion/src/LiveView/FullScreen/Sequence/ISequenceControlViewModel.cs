using System.Collections.Generic;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    /// <summary>
    /// The full screen sequence: the cameras of the split shown one after the other.
    /// </summary>
    internal interface ISequenceControlViewModel : IViewModelBase
    {
        IEnumerable<ISequenceItemControlViewModel> SequenceItems { get; }

        ISequenceItemControlViewModel FirstSequenceItem { get; }

        ISequenceItemControlViewModel SecondSequenceItem { get; }

        bool IsShowingFirstSequenceItem { get; }

        void ChangeStretchMode(bool isStretching);

        void ChangeStreamQuality();
    }
}
