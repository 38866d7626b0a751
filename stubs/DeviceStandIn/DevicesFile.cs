// Stand-in for the network devices' own configuration: reads devices.json, the devices played and their state at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace DeviceStandIn
{
    /// <summary>
    /// Reads devices.json: { "devices": [ { "kind", "serialNumber", "manufacturer", "model", "friendlyName", "firmware",
    /// "address", "snapshotColor", "users": [ { "name", "password", "group", "ptz", "comment" } ], "parameters": { name: value },
    /// "templates": { template: { name: default } }, "shares": [ name ],
    /// "applications": [ { "name", "niceName", "version", "architecture", "running" } ],
    /// "recordings": [ { "disk", "source", "start", "stop", "rule", "resolution", "fps", "locked", "codec" } ] } ] }.
    /// </summary>
    internal static class DevicesFile
    {
        public static IList<StandInDevice> Read(string path)
        {
            using (var document = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                return document.RootElement.GetProperty("devices").EnumerateArray().Select(ReadDevice).ToList();
            }
        }

        private static StandInDevice ReadDevice(JsonElement device)
        {
            var kind = Text(device, "kind") ?? StandInDevice.CameraKind;
            var serialNumber = Text(device, "serialNumber").ToUpperInvariant();
            var manufacturer = Text(device, "manufacturer") ?? "Telvonex";
            var model = Text(device, "model");
            var firmware = Text(device, "firmware");
            var friendlyName = Text(device, "friendlyName") ?? manufacturer + " " + model + " - " + serialNumber;
            var address = IPAddress.Parse(Text(device, "address") ?? "127.0.0.1");

            var users = Items(device, "users")
                .Select(user => new StandInUser(Text(user, "name"), Text(user, "password"), Text(user, "group") ?? "viewer",
                    user.TryGetProperty("ptz", out var ptz) && ptz.GetBoolean(), Text(user, "comment")))
                .ToList();

            var parameters = new List<KeyValuePair<string, string>>();
            if (kind == StandInDevice.CameraKind)
            {
                // The identity parameters follow the device's own fields, so that devices.json names them once.
                parameters.Add(Pair("Brand.Brand", manufacturer));
                parameters.Add(Pair("Brand.ProdNbr", model));
                parameters.Add(Pair("Brand.ProdShortName", manufacturer + " " + model));
                parameters.Add(Pair("Properties.Firmware.Version", firmware));
                parameters.Add(Pair("Properties.System.SerialNumber", serialNumber));
            }

            parameters.AddRange(Pairs(device, "parameters"));

            var templates = new Dictionary<string, IList<KeyValuePair<string, string>>>();
            if (device.TryGetProperty("templates", out var templateElements))
            {
                foreach (var template in templateElements.EnumerateObject())
                {
                    templates[template.Name] = template.Value.EnumerateObject().Select(p => Pair(p.Name, p.Value.GetString())).ToList();
                }
            }

            var shares = Items(device, "shares").Select(share => share.GetString()).ToList();
            var applications = Items(device, "applications")
                .Select(application => new StandInApplication(Text(application, "name"), Text(application, "niceName"), Text(application, "version"),
                    Text(application, "architecture") ?? parameters.Where(p => p.Key == "Properties.System.Architecture").Select(p => p.Value).FirstOrDefault(),
                    application.TryGetProperty("running", out var running) && running.GetBoolean()))
                .ToList();

            var played = new StandInDevice(kind, serialNumber, manufacturer, model, friendlyName, firmware, address, users, parameters,
                templates, shares, Color(Text(device, "snapshotColor") ?? "#808080"), applications);
            played.SeedRecordings(Items(device, "recordings").Select(ReadRecording).ToList());
            return played;
        }

        // A recording the camera has made: { "disk", "source", "start", "stop" (UTC, ISO 8601; no stop: still recording),
        // "rule", "resolution", "fps", "locked", "codec" (h264 unless named) }.
        private static StandInRecording ReadRecording(JsonElement recording)
        {
            var size = (Text(recording, "resolution") ?? "640x480").ToLowerInvariant().Split('x');
            var stop = Text(recording, "stop");
            return new StandInRecording(null, Text(recording, "disk"),
                recording.TryGetProperty("source", out var source) ? source.GetInt32() : 1,
                Time(Text(recording, "start")), stop != null ? Time(stop) : null, Text(recording, "rule"),
                int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture),
                recording.TryGetProperty("fps", out var fps) ? fps.GetInt32() : MediaStream.DefaultFrameRate,
                recording.TryGetProperty("locked", out var locked) && locked.GetBoolean(), null, Text(recording, "codec") ?? StandInRecording.DefaultCodec);
        }

        private static DateTime Time(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        private static string Text(JsonElement element, string name)
        {
            return element.TryGetProperty(name, out var value) ? value.GetString() : null;
        }

        private static IEnumerable<JsonElement> Items(JsonElement element, string name)
        {
            return element.TryGetProperty(name, out var value) ? value.EnumerateArray() : Enumerable.Empty<JsonElement>();
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(JsonElement element, string name)
        {
            return element.TryGetProperty(name, out var value)
                ? value.EnumerateObject().Select(p => Pair(p.Name, p.Value.GetString())).ToList()
                : Enumerable.Empty<KeyValuePair<string, string>>();
        }

        private static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private static byte[] Color(string hex)
        {
            return Enumerable.Range(0, 3)
                .Select(i => byte.Parse(hex.TrimStart('#').Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                .ToArray();
        }
    }
}
