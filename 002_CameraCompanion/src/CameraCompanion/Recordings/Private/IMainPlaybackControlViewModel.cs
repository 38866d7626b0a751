/*
 * The main playback view adds dewarp data, a quality toggle with its label text, and a snapshot
 * check whose result must be used.
 */
using JetBrains.Annotations;

namespace CameraCompanion.Recordings.Private;

internal interface IMainPlaybackControlViewModel : IPlaybackControlViewModel
{
    Telvonex.Dewarp.DewarpData DewarpData { get; }

    [MustUseReturnValue]
    bool CanTakeSnapshot();

    bool IsHighQualitySelected { get; set; }
    string QualityToggleText { get; }
}
