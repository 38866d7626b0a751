// Stand-in for a network device's web server: what each device answers on its HTTP port.
using System;

namespace DeviceStandIn
{
    /// <summary>What a device answers on its HTTP port.</summary>
    internal static class DeviceRoutes
    {
        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            if (request.Path == DeviceDescription.Path)
            {
                return DeviceDescription.Document(device);
            }

            if (request.Path == "/")
            {
                return DeviceDescription.PresentationPage(device);
            }

            if (device.IsCamera && request.Path == MediaStream.Path) return MediaStream.Handle(device, request);

            if (device.IsCamera && request.Path.StartsWith(VapixCgi.Root, StringComparison.Ordinal))
            {
                return VapixCgi.Handle(device, request);
            }

            // The NAS's web API (the requests of the program's QnapNasApi and BuffaloNasApi: login, users, shares)
            // comes with the storage area: route it here, answering from the NAS's users and shares.
            return HttpResponse.NotFound();
        }
    }
}
