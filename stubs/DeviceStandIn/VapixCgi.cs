using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// A camera's VAPIX-style CGIs under /vapix-cgi/: each checks the caller's credentials and rights (401 when they
    /// fall short) and answers from the camera's state.
    /// </summary>
    internal static class VapixCgi
    {
        public const string Root = "/vapix-cgi/";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var action = request.QueryValue("action");
            switch (request.Path.Substring(Root.Length))
            {
                case "param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "viewer"), () => ParamCgi.Handle(device, request, action));
                case "view/param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "viewer"), () => ParamCgi.Handle(device, request, action));
                case "operator/param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "operator"), () => ParamCgi.Handle(device, request, action));
                case "admin/param.cgi":
                    return Authorized(device, request, "admin", () => ParamCgi.Handle(device, request, action));
                case "jpg/image.cgi":
                    return Authorized(device, request, "viewer", () => Snapshot(device, request));

                // Disks, shares, action rules, applications, date, recordings and the video stream come with their areas.
                default:
                    return HttpResponse.NotFound();
            }
        }

        private static HttpResponse Authorized(StandInDevice device, HttpRequest request, string group, Func<HttpResponse> answer)
        {
            var user = Authentication.Authenticate(request, device);
            return user != null && user.HasRightsOf(group) ? answer() : Authentication.Challenge(device);
        }

        /// <summary>jpg/image.cgi?camera=N&amp;resolution=WxH: a JPEG of the camera's colour at one of its resolutions.</summary>
        private static HttpResponse Snapshot(StandInDevice device, HttpRequest request)
        {
            int camera = 1;
            var cameraValue = request.QueryValue("camera");
            if (cameraValue != null && !int.TryParse(cameraValue, NumberStyles.None, CultureInfo.InvariantCulture, out camera)
                || camera < 1 || camera > SourceCount(device))
            {
                return HttpResponse.BadRequest("# Error: no camera " + cameraValue);
            }

            var resolutions = (device.GetParameter("Properties.Image.I" + (camera - 1) + ".Resolution")
                    ?? device.GetParameter("Properties.Image.Resolution") ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries);
            var resolution = request.QueryValue("resolution") ?? resolutions.FirstOrDefault();
            if (resolution == null || !resolutions.Contains(resolution, StringComparer.OrdinalIgnoreCase))
            {
                return HttpResponse.BadRequest("# Error: resolution '" + resolution + "' is not supported");
            }

            var size = resolution.ToLowerInvariant().Split('x');
            var jpeg = JpegEncoder.Encode(int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture),
                device.SnapshotColor);
            return new HttpResponse(200, "OK", "image/jpeg", jpeg);
        }

        private static int SourceCount(StandInDevice device)
        {
            int sources, views;
            int.TryParse(device.GetParameter("ImageSource.NbrOfSources"), out sources);
            int.TryParse(device.GetParameter("Properties.Image.NbrOfViews"), out views);
            return Math.Max(1, Math.Max(sources, views));
        }
    }
}
