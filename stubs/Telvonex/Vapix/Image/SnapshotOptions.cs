// Stand-in for the maker's library Telvonex.Vapix: how a snapshot is taken (image.cgi arguments).
namespace Telvonex.Vapix.Image
{
    public class SnapshotOptions
    {
        public SnapshotOptions(string resolution, bool showClock, bool showDate, bool showText, bool mirror, bool useOverview)
        {
            Resolution = resolution;
            ShowClock = showClock;
            ShowDate = showDate;
            ShowText = showText;
            Mirror = mirror;
            UseOverview = useOverview;
        }

        /// <summary>"WIDTHxHEIGHT", or null for the device's default.</summary>
        public string Resolution { get; private set; }

        public bool ShowClock { get; private set; }

        public bool ShowDate { get; private set; }

        public bool ShowText { get; private set; }

        public bool Mirror { get; private set; }

        /// <summary>The whole view of a PTZ or fisheye camera rather than the current one.</summary>
        public bool UseOverview { get; private set; }
    }
}
