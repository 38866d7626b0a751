/*
 * Exposes the timeline's playback position as local long-time text for display. It subscribes to
 * the timeline's Tick event in its constructor, and every tick raises change notification for all
 * properties, so bound views re-read PositionText.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.UI.Mvvm;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Components.Recordings
{
    [SingleInstance]
    public class PlaybackPositionViewModel : ViewModelBase, IPlaybackPositionViewModel
    {
        private readonly ITimelineService timelineService;

        public PlaybackPositionViewModel(ITimelineService timelineService)
        {
            Parameter.RequiresNotNull(timelineService, "timelineService");
            this.timelineService = timelineService;
            timelineService.Tick += TimelineServiceTick;
        }
        
        public string PositionText
        {
            get { return timelineService.Position.ToLocalTime().ToLongTimeString(); }
        }

        private void TimelineServiceTick(object sender, TickEventArgs e)
        {
            NotifyAllPropertiesChanged();
        }
    }
}
