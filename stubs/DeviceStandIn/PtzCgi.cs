// Stand-in for a PTZ camera's PTZ CGI (VAPIX com/ptz.cgi) as the camera's web server answers it.
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// com/ptz.cgi?camera=N (the video source, 1 by default): continuouspantiltmove=pan,tilt and continuouszoommove=zoom
    /// (speeds -100..100, 0 stops), gotoserverpresetname=NAME, move=up|down|left|right (a quarter of the view),
    /// rzoom=steps, center=x,y with imagewidth and imageheight (points the head there), query=presetposall (lines
    /// presetposnoN=NAME) and query=position (pan=..\r\ntilt=..\r\nzoom=..). Needs a user with the PTZ right (else 401); a camera without PTZ
    /// answers 404, an unknown preset or request 400.
    /// </summary>
    internal static class PtzCgi
    {
        public const string Path = "com/ptz.cgi";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var user = Authentication.Authenticate(request, device);
            if (user == null || !user.HasPtz)
            {
                return Authentication.Challenge(device);
            }

            if (!device.HasPtz)
            {
                return HttpResponse.NotFound();
            }

            int camera = 1;
            var cameraText = request.QueryValue("camera");
            if (cameraText != null && (!int.TryParse(cameraText, NumberStyles.None, CultureInfo.InvariantCulture, out camera) || camera < 1))
            {
                return HttpResponse.BadRequest("Error: invalid camera '" + cameraText + "'");
            }

            var source = camera - 1;
            var panTilt = request.QueryValue("continuouspantiltmove");
            var zoom = request.QueryValue("continuouszoommove");
            var preset = request.QueryValue("gotoserverpresetname");
            var move = request.QueryValue("move");
            var relativeZoom = request.QueryValue("rzoom");
            var center = request.QueryValue("center");
            switch (request.QueryValue("query"))
            {
                case "presetposall":
                    var text = new StringBuilder();
                    var presets = device.PtzPresets(source);
                    for (var i = 0; i < presets.Count; i++)
                    {
                        text.Append("presetposno").Append(i + 1).Append('=').Append(presets[i].Key).Append("\r\n");
                    }

                    return HttpResponse.Text(text.ToString());
                case "position":
                    var position = device.PtzPosition(source);
                    return HttpResponse.Text(string.Format(CultureInfo.InvariantCulture, "pan={0:0.##}\r\ntilt={1:0.##}\r\nzoom={2:0.##}\r\n", position.Pan, position.Tilt, position.Zoom));
                case null:
                    break;
                default:
                    return HttpResponse.BadRequest("Error: unknown query");
            }

            if (panTilt != null)
            {
                var speeds = panTilt.Split(',');
                int pan, tilt;
                if (speeds.Length != 2 || !TryParseSpeed(speeds[0], out pan) || !TryParseSpeed(speeds[1], out tilt))
                {
                    return HttpResponse.BadRequest("Error: invalid continuouspantiltmove '" + panTilt + "'");
                }

                device.ContinuousPanTiltMove(source, pan, tilt);
            }

            if (zoom != null)
            {
                int zoomSpeed;
                if (!TryParseSpeed(zoom, out zoomSpeed))
                {
                    return HttpResponse.BadRequest("Error: invalid continuouszoommove '" + zoom + "'");
                }

                device.ContinuousZoomMove(source, zoomSpeed);
            }

            if (preset != null && !device.GotoPtzPreset(source, preset))
            {
                return HttpResponse.BadRequest("Error: no preset '" + preset + "'");
            }

            if (move != null)
            {
                // Only the four plain directions are taken; VAPIX's move also takes home, stop and
                // the diagonals (upleft, upright, downleft, downright), which this stub answers
                // 400.
                var step = new[] { "up", "down", "left", "right" };
                var index = System.Array.IndexOf(step, move);
                if (index < 0)
                {
                    return HttpResponse.BadRequest("Error: invalid move '" + move + "'");
                }

                device.RelativePtzMove(source, index == 2 ? -0.25 : index == 3 ? 0.25 : 0, index == 0 ? 0.25 : index == 1 ? -0.25 : 0, 0, true);
            }

            if (relativeZoom != null)
            {
                int steps;
                // Any integer is accepted here, whereas VAPIX limits rzoom to -9999..9999.
                if (!int.TryParse(relativeZoom, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out steps))
                {
                    return HttpResponse.BadRequest("Error: invalid rzoom '" + relativeZoom + "'");
                }

                device.RelativePtzMove(source, 0, 0, steps, false);
            }

            if (center != null)
            {
                var point = center.Split(',');
                int x, y, width, height;
                if (point.Length != 2 || !int.TryParse(point[0], NumberStyles.None, CultureInfo.InvariantCulture, out x)
                    || !int.TryParse(point[1], NumberStyles.None, CultureInfo.InvariantCulture, out y)
                    || !int.TryParse(request.QueryValue("imagewidth"), NumberStyles.None, CultureInfo.InvariantCulture, out width)
                    || !int.TryParse(request.QueryValue("imageheight"), NumberStyles.None, CultureInfo.InvariantCulture, out height)
                    || width == 0 || height == 0 || x > width || y > height)
                {
                    return HttpResponse.BadRequest("Error: invalid center '" + center + "'");
                }

                device.RelativePtzMove(source, (double)x / width - 0.5, 0.5 - (double)y / height, 0, true);
            }

            return panTilt == null && zoom == null && preset == null && move == null && relativeZoom == null && center == null ? HttpResponse.BadRequest("Error: no PTZ request") : HttpResponse.Text(string.Empty, 204, "No Content");
        }

        private static bool TryParseSpeed(string text, out int speed)
        {
            return int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out speed) && speed >= -100 && speed <= 100;
        }
    }
}
