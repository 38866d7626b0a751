// Stand-in for a PTZ camera's head: where each video source points, how it moves and its presets.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace DeviceStandIn
{
    /// <summary>Where a video source points: pan and tilt in degrees, zoom 1 (wide) to 9999 (tele).</summary>
    public struct PtzPosition
    {
        public PtzPosition(double pan, double tilt, double zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public double Pan { get; }

        public double Tilt { get; }

        public double Zoom { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "pan={0:0.##}:tilt={1:0.##}:zoom={2:0.##}", Pan, Tilt, Zoom);
        }
    }

    /// <summary>
    /// The PTZ head of each video source of a camera whose Properties.PTZ.PTZ is yes. It starts at its preset "Home" (or
    /// 0, 0, 1) and moves at the speeds of the last continuous move (-100..100; 100 is 50 degrees and 5000 zoom steps a
    /// second) within the limits PTZ.Limit.L{n}.Min/MaxPan/Tilt/Zoom; a preset moves it at once. The presets are the
    /// parameters PTZ.Preset.P{source}.Position.P{n}.Name and .Data ("pan=..:tilt=..:zoom=..").
    /// </summary>
    public sealed partial class StandInDevice
    {
        private const double DegreesPerSecondAtFullSpeed = 50;
        private const double ZoomStepsPerSecondAtFullSpeed = 5000;

        private readonly Dictionary<int, PtzHead> ptzHeads = new Dictionary<int, PtzHead>();

        public bool HasPtz => GetParameter("Properties.PTZ.PTZ") == "yes";

        /// <summary>Where the video source (0, 1, ...) points now.</summary>
        public PtzPosition PtzPosition(int videoSourceIndex)
        {
            lock (sync)
            {
                return Head(videoSourceIndex).Position();
            }
        }

        /// <summary>The video source's presets, by name, in their order.</summary>
        public IList<KeyValuePair<string, PtzPosition>> PtzPresets(int videoSourceIndex)
        {
            var prefix = "PTZ.Preset.P" + videoSourceIndex.ToString(CultureInfo.InvariantCulture) + ".Position.";
            lock (sync)
            {
                return parameters.Where(p => p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && p.Key.EndsWith(".Name", StringComparison.OrdinalIgnoreCase))
                    .Select(p => new KeyValuePair<string, PtzPosition>(p.Value, ParsePosition(GetParameter(p.Key.Substring(0, p.Key.Length - 5) + ".Data"))))
                    .ToList();
            }
        }

        internal void ContinuousPanTiltMove(int videoSourceIndex, int panSpeed, int tiltSpeed)
        {
            lock (sync)
            {
                var head = Head(videoSourceIndex);
                head.Update();
                head.PanSpeed = Clamp(panSpeed, -100, 100);
                head.TiltSpeed = Clamp(tiltSpeed, -100, 100);
            }
        }

        internal void ContinuousZoomMove(int videoSourceIndex, int zoomSpeed)
        {
            lock (sync)
            {
                var head = Head(videoSourceIndex);
                head.Update();
                head.ZoomSpeed = Clamp(zoomSpeed, -100, 100);
            }
        }

        /// <summary>
        /// Moves the head by these amounts: pan and tilt in degrees, or in fields of view when <paramref name="inFieldsOfView"/>
        /// (the view is <see cref="FieldOfView"/> wide and 9/16 of that high), and zoom in steps.
        /// </summary>
        internal void RelativePtzMove(int videoSourceIndex, double pan, double tilt, double zoom, bool inFieldsOfView)
        {
            lock (sync)
            {
                var head = Head(videoSourceIndex);
                var position = head.Position();
                var width = inFieldsOfView ? FieldOfView(position.Zoom) : 1;
                var height = inFieldsOfView ? FieldOfView(position.Zoom) * 9 / 16 : 1;
                // A relative move also lands at once here, while a real head reports its position
                // changing as it travels.
                head.Set(new PtzPosition(position.Pan + pan * width, position.Tilt + tilt * height, position.Zoom + zoom));
            }
        }

        /// <summary>How wide the view is, in degrees: 60 at zoom 1, narrowing to an 18th of that at zoom 9999.</summary>
        public static double FieldOfView(double zoom)
        {
            return 60 / (1 + (zoom - 1) / 9998 * 17);
        }

        /// <summary>Moves the video source to its preset of that name and stops it; false when it has none.</summary>
        internal bool GotoPtzPreset(int videoSourceIndex, string name)
        {
            var preset = PtzPresets(videoSourceIndex).Where(p => p.Key == name).ToList();
            if (preset.Count == 0)
            {
                return false;
            }

            lock (sync)
            {
                var head = Head(videoSourceIndex);
                head.PanSpeed = head.TiltSpeed = head.ZoomSpeed = 0;
                head.Set(preset[0].Value);
            }

            return true;
        }

        private PtzHead Head(int videoSourceIndex)
        {
            PtzHead head;
            if (!ptzHeads.TryGetValue(videoSourceIndex, out head))
            {
                var limit = "PTZ.Limit.L" + (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture) + ".";
                head = new PtzHead(
                    Limit(limit + "MinPan", -180), Limit(limit + "MaxPan", 180),
                    Limit(limit + "MinTilt", -90), Limit(limit + "MaxTilt", 90),
                    Limit(limit + "MinZoom", 1), Limit(limit + "MaxZoom", 9999));
                var home = PtzPresets(videoSourceIndex).FirstOrDefault(p => p.Key == "Home");
                head.Set(home.Key != null ? home.Value : new PtzPosition(0, 0, 1));
                ptzHeads[videoSourceIndex] = head;
            }

            return head;
        }

        private double Limit(string name, double fallback)
        {
            string value;
            double limit;
            return parameters.TryGetValue(name, out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) ? limit : fallback;
        }

        private static int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        private static PtzPosition ParsePosition(string data)
        {
            var values = (data ?? string.Empty).Split(':').Select(part => part.Split('='))
                .Where(pair => pair.Length == 2).ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim(), StringComparer.OrdinalIgnoreCase);
            return new PtzPosition(Number(values, "pan", 0), Number(values, "tilt", 0), Number(values, "zoom", 1));
        }

        private static double Number(IDictionary<string, string> values, string name, double fallback)
        {
            string text;
            double value;
            return values.TryGetValue(name, out text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private sealed class PtzHead
        {
            private readonly double minPan, maxPan, minTilt, maxTilt, minZoom, maxZoom;
            private readonly Stopwatch sinceUpdate = Stopwatch.StartNew();
            private double pan, tilt, zoom;

            public PtzHead(double minPan, double maxPan, double minTilt, double maxTilt, double minZoom, double maxZoom)
            {
                this.minPan = minPan;
                this.maxPan = maxPan;
                this.minTilt = minTilt;
                this.maxTilt = maxTilt;
                this.minZoom = minZoom;
                this.maxZoom = maxZoom;
            }

            public int PanSpeed { get; set; }

            public int TiltSpeed { get; set; }

            public int ZoomSpeed { get; set; }

            public PtzPosition Position()
            {
                Update();
                return new PtzPosition(pan, tilt, zoom);
            }

            public void Set(PtzPosition position)
            {
                pan = Math.Max(minPan, Math.Min(maxPan, position.Pan));
                tilt = Math.Max(minTilt, Math.Min(maxTilt, position.Tilt));
                zoom = Math.Max(minZoom, Math.Min(maxZoom, position.Zoom));
                sinceUpdate.Restart();
            }

            /// <summary>Moves the head on by the time passed at its speeds.</summary>
            public void Update()
            {
                var seconds = sinceUpdate.Elapsed.TotalSeconds;
                Set(new PtzPosition(
                    pan + PanSpeed / 100.0 * DegreesPerSecondAtFullSpeed * seconds,
                    tilt + TiltSpeed / 100.0 * DegreesPerSecondAtFullSpeed * seconds,
                    zoom + ZoomSpeed / 100.0 * ZoomStepsPerSecondAtFullSpeed * seconds));
            }
        }
    }
}
