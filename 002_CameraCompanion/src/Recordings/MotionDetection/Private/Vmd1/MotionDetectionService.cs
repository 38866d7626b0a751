/*
 * Reads and writes motion detection windows on a camera through a device parameter client. Each
 * public call fetches a fresh parameter collection containing the source count, view count, sensor
 * aspect ratio and the whole "Motion" group. It parses every group that has a ".Name" key into a
 * MotionDetectionWindow and picks the include and exclude windows by name. Reading builds a
 * Vmd1Configuration of two rectangles plus a sensitivity from those windows. Writing updates or
 * adds the include window, then adds, updates or removes the exclude window. Every add re-reads
 * the device so the caller gets the window as stored, with its device-assigned group and id.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using Telvonex.Vapix.Parameters.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using DeviceVapix = Telvonex.Vapix.VapixDevice;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Holds no mutable state: every field is set in the constructor, and nothing fetched from a
    /// device is cached between calls.
    /// </summary>
    internal class MotionDetectionService : IMotionDetectionService
    {
        /// <summary>
        /// The default include window spans 100 to 9899 on both axes. It is used whenever a window
        /// has to be created from scratch.
        /// </summary>
        private const int DefaultBottom = 9899;
        /// <summary>
        /// Zero history, sensitivity and object size are used only when an exclude window is
        /// created and no existing one supplies these values.
        /// </summary>
        private const int DefaultExcludeWindowHistory = 0;
        private const int DefaultExcludeWindowSensitivity = 0;
        private const int DefaultLeft = 100;
        private const int DefaultRight = 9899;
        private const int DefaultTop = 100;
        private const int DefaultExcludeWindowObjectSize = 0;
        /// <summary>
        /// Placeholder Id for windows not yet on the device. Removal later parses an Id as an
        /// integer, so this must stay numeric.
        /// </summary>
        private const string DefaultId = "1";
        private const int DefaultVideoSourceCount = 1;
        /// <summary>
        /// These three defaults come from the Medium preset, captured once at construction.
        /// </summary>
        private readonly int defaultHistory;
        private readonly int defaultObjectSize;
        private readonly int defaultSensitivity;
        private readonly IExcludeMotionWindowNameSetting excludeMotionWindowNameSetting;
        private readonly IMotionDetectionRequestBuilder motionDetectionRequestBuilder;
        private readonly IMotionWindowNameSetting motionWindowNameSetting;
        private readonly IDeviceParamClient paramClient;
        private readonly IVideoMotionSensitivityHandler videoMotionSensitivityHandler;

        public MotionDetectionService(
            IMotionDetectionRequestBuilder motionDetectionRequestBuilder,
            IDeviceParamClient paramClient,
            IMotionWindowNameSetting motionWindowNameSetting,
            IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities,
            IVideoMotionSensitivityHandler videoMotionSensitivityHandler,
            IExcludeMotionWindowNameSetting excludeMotionWindowNameSetting)
        {
            this.motionDetectionRequestBuilder = motionDetectionRequestBuilder;
            this.paramClient = paramClient;
            this.motionWindowNameSetting = motionWindowNameSetting;
            this.videoMotionSensitivityHandler = videoMotionSensitivityHandler;
            this.excludeMotionWindowNameSetting = excludeMotionWindowNameSetting;
            // Only the Medium preset's three numbers are kept; the predefined sensitivities object
            // itself is not stored.
            this.defaultObjectSize = predefinedVideoMotionSensitivities.Medium.ObjectSize;
            this.defaultHistory = predefinedVideoMotionSensitivities.Medium.History;
            this.defaultSensitivity = predefinedVideoMotionSensitivities.Medium.Sensitivity;
        }

        /// <summary>
        /// Returns null when no window carries the include name; unlike the "get or add" variant,
        /// it never creates one.
        /// </summary>
        public async Task<MotionDetectionWindow> GetDefaultMotionDetectionWindowAsync(VapixCamera vapixCamera,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixCamera);
            Log.Info("Gets default motion detection include window {0}", vapixCamera);
            var motionDetectionParams = await GetCameraParametersAsync(vapixCamera, ct);
            // The parsed list holds include and exclude windows alike; only the name match below
            // tells them apart.
            var windows = ParseMotionDetectionWindows(motionDetectionParams, vapixCamera);
            var includeWindowName = GetIncludeWindowName(vapixCamera);
            return windows.FirstOrDefault(window => window.Name == includeWindowName);
        }

        /// <summary>
        /// Returns an existing include window unchanged, or adds a default one. The added window is
        /// re-read from the device, so the result can still be null if nothing with that name
        /// appears afterwards.
        /// </summary>
        public async Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(VapixCamera camera,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Gets or adds default motion detection include window {0}", camera);
            var motionDetectionParams = await GetCameraParametersAsync(camera, ct);
            var windows = ParseMotionDetectionWindows(motionDetectionParams, camera);
            var windowName = GetIncludeWindowName(camera);
            var motionDetectionWindow = windows.FirstOrDefault(window => window.Name == windowName);
            if (motionDetectionWindow != null)
            {
                return motionDetectionWindow;
            }

            // A default window has Id "1", no group, Medium sensitivity values and the 100..9899
            // bounds.
            var window = CreateDefaultMotionDetectionWindow(camera, windowName);
            return await AddMotionDetectionWindowAsync(camera, window, ct);
        }

        /// <summary>
        /// Sends one set request built from the window and does not re-read the device. The camera
        /// overloads here pass a VapixCamera, which is accepted as a DeviceVapix.
        /// </summary>
        public Task SetMotionDetectionWindowAsync(DeviceVapix device,
            MotionDetectionWindow motionDetectionWindow,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(motionDetectionWindow);
            Log.Info("Sets the motion detection window {0}:{1}, ImageSource: {2}", device.Address, device.Port,
                motionDetectionWindow.ImageSource);
            var motionDetectionParams = motionDetectionRequestBuilder.MakeSetMotionDetectionWindowRequest(
                motionDetectionWindow);
            return paramClient.SetParametersAsync(device, motionDetectionParams, ct);
        }

        public async Task<Vmd1Configuration> GetVmdConfigurationAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Gets the motion detection settings {0}", camera);
            // The camera's kind is not known yet, so the parameters are read first and used to
            // classify it.
            var paramCollection = await GetCameraParametersAsync(camera.ToVapixDevice(), ct);
            var isMultipleViewDevice = IsMultipleViewDevice(paramCollection);
            // Example: NbrOfSources "2" gives (true, false); NbrOfSources "1" with NbrOfViews "4"
            // gives (true, true); both at 1 give (false, false).
            var vapixCamera = camera.ToVapixCamera(IsMultiVideoSourceDevice(paramCollection) || isMultipleViewDevice, isMultipleViewDevice);
            var windows = ParseMotionDetectionWindows(paramCollection, vapixCamera);
            return CreateVmdConfigurationFromWindows(vapixCamera, windows);
        }

        /// <summary>
        /// Include is written before exclude, each awaited in turn. Both windows come from one
        /// snapshot taken before either write.
        /// </summary>
        public async Task SetVmdConfigurationAsync(Camera camera, Vmd1Configuration settings, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(settings);
            Log.Info("Sets motion detection settings {0}", camera);
            // A plain VapixDevice is built from the camera's address, port and credentials only to
            // fetch parameters before the camera is classified.
            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            var paramCollection = await GetCameraParametersAsync(device, ct);
            var isMultipleViewDevice = IsMultipleViewDevice(paramCollection);
            var vapixCamera = camera.ToVapixCamera(IsMultiVideoSourceDevice(paramCollection) || isMultipleViewDevice, isMultipleViewDevice);
            var windows = ParseMotionDetectionWindows(paramCollection, vapixCamera);
            var includeWindow = windows.FirstOrDefault(window => window.Name == GetIncludeWindowName(vapixCamera));
            var excludeWindow = windows.FirstOrDefault(window => window.Name == GetExcludeWindowName(vapixCamera));
            await SetOrAddIncludeWindowAsync(vapixCamera, includeWindow, settings, ct);
            await UpdateExcludeWindowAsync(vapixCamera, excludeWindow, settings, ct);
        }

        /// <summary>
        /// Each window starts as a default for the camera and is then overwritten field by field.
        /// Example: key "Motion.M3.Name" gives group "Motion.M3", Id "3", and Left read from
        /// "Motion.M3.Left". A missing or non-numeric field becomes 0, including ImageSource.
        /// </summary>
        private IList<MotionDetectionWindow> ParseMotionDetectionWindows(NameValueCollection motionDetectionParams,
            VapixCamera camera)
        {
            var windows = new List<MotionDetectionWindow>();
            foreach (var motionGroup in GetMotionDetectionGroups(motionDetectionParams))
            {
                var windowName = ParamToString(motionDetectionParams.GetValues($"{motionGroup}.Name"));
                var motionDetectionWindow = CreateDefaultMotionDetectionWindow(camera, windowName);
                motionDetectionWindow.Id = GetIdFromGroup(motionGroup);
                motionDetectionWindow.Group = motionGroup;
                motionDetectionWindow.Left = ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.Left"));
                motionDetectionWindow.Right =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.Right"));
                motionDetectionWindow.Top =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.Top"));
                motionDetectionWindow.Bottom =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.Bottom"));
                motionDetectionWindow.ImageSource =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.ImageSource"));
                motionDetectionWindow.History =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.History"));
                motionDetectionWindow.ObjectSize =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.ObjectSize"));
                motionDetectionWindow.Sensitivity =
                    ParamToInt(motionDetectionParams.GetValues($"{motionGroup}.Sensitivity"));
                // Any WindowType other than exactly "include", including a missing one, marks the
                // window as exclude.
                motionDetectionWindow.IsExclude =
                    ParamToString(motionDetectionParams.GetValues($"{motionGroup}.WindowType")) != "include";
                windows.Add(motionDetectionWindow);
            }

            return windows;
        }

        /// <summary>
        /// A device with several video sources is never treated as multi-view, so the two flags
        /// cannot both be true. Otherwise it needs NbrOfViews parsing to more than 1; a missing
        /// value gives false.
        /// </summary>
        static bool IsMultipleViewDevice(NameValueCollection parameters)
        {
            if (IsMultiVideoSourceDevice(parameters))
                return false;

            int noOfViews;
            return
                Int32.TryParse(
                    parameters[Telvonex.Vapix.Parameters.Properties.Image.NbrOfViews],
                    out noOfViews) && noOfViews > 1;
        }

        /// <summary>
        /// Example: with setting value V and VideoSourceIndex 0 on a multi-port, non-multi-view
        /// camera, the name is V + "1". Every other camera uses V alone.
        /// </summary>
        private string GetIncludeWindowName(VapixCamera camera)
        {
            if (camera.IsMultiplePortButNotMultipleView)
            {
                return motionWindowNameSetting.Value + (camera.VideoSourceIndex + 1);
            }

            return motionWindowNameSetting.Value;
        }

        private MotionDetectionWindow CreateDefaultMotionDetectionWindow(VapixCamera camera, string name)
        {
            // On multiple-view devices new windows always get image source 0, whatever view index
            // the camera carries.
            var videoSourceIndex = camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex;
            
            return new MotionDetectionWindow(
                DefaultId,
                null,
                name,
                false,
                this.defaultObjectSize,
                this.defaultHistory,
                this.defaultSensitivity,
                DefaultLeft,
                DefaultRight,
                DefaultTop,
                DefaultBottom,
                videoSourceIndex);
        }

        /// <summary>
        /// Adds a window, then looks it up again by name. If several windows share that name, the
        /// first one parsed is returned.
        /// </summary>
        private async Task<MotionDetectionWindow> AddMotionDetectionWindowAsync(VapixCamera camera, MotionDetectionWindow motionDetectionWindow, CancellationToken ct = default(CancellationToken))
        {
            Log.Info("Adds motion detection window to {0}", camera);
            var parameters = this.motionDetectionRequestBuilder.MakeAddMotionDetectionWindowParametersRequest(motionDetectionWindow);
            // Both "Motion" and "motion" are passed straight to the client; the builder supplies
            // the window's own parameters.
            await this.paramClient.AddParametersAsync(camera, "Motion", "motion", parameters, ct);
            return await GetWindowByNameAsync(camera, motionDetectionWindow.Name, ct);
        }

        private async Task<MotionDetectionWindow> GetWindowByNameAsync(VapixCamera camera, string name, CancellationToken ct)
        {
            Log.Info("Gets the motion detection window {0}", camera);
            // Only the "Motion" group is requested here. Classification comes from the camera
            // passed in, not from these parameters.
            var motionDetectionParams =
                await this.paramClient.GetParametersAsync(camera, new[] { "Motion" }, ct);
            var windows = ParseMotionDetectionWindows(motionDetectionParams, camera);
            var window = windows.FirstOrDefault(w => w.Name == name);
            return window;
        }

        /// <summary>
        /// A new DeviceVapix is built from address, port and credentials, so only those three
        /// fields reach the client. The client's task is returned without awaiting.
        /// </summary>
        private Task<NameValueCollection> GetCameraParametersAsync(DeviceVapix camera, CancellationToken ct)
        {
            var request = new DeviceVapix(camera.Address, camera.Port, camera.Credentials);
            // The aspect ratio is requested only for source 0. The whole "Motion" group is
            // requested by its prefix.
            var requestKeys = new List<string>
            {
                Telvonex.Vapix.Parameters.ImageSource.NbrOfSources,
                Telvonex.Vapix.Parameters.ImageSource.I(0).Sensor.AspectRatio,
                "Motion",
                Telvonex.Vapix.Parameters.Properties.Image.NbrOfViews
            };

            var paramCollection = paramClient.GetParametersAsync(request, requestKeys, ct);
            return paramCollection;
        }

        /// <summary>
        /// True only when NbrOfSources parses to more than 1. A missing or non-numeric value gives
        /// false.
        /// </summary>
        static bool IsMultiVideoSourceDevice(NameValueCollection parameters)
        {
            int noOfVideoSources;
            return
                Int32.TryParse(
                    parameters[Telvonex.Vapix.Parameters.ImageSource.NbrOfSources],
                    out noOfVideoSources) && noOfVideoSources > 1;
        }

        /// <summary>
        /// Always yields an include rectangle, falling back to the default window. The exclude
        /// rectangle is Rectangle.Empty when no exclude window exists.
        /// </summary>
        private Vmd1Configuration CreateVmdConfigurationFromWindows(VapixCamera camera,
            IList<MotionDetectionWindow> windows)
        {
            var includeWindow = windows.FirstOrDefault(window => window.Name == GetIncludeWindowName(camera));
            var excludeWindow = windows.FirstOrDefault(window => window.Name == GetExcludeWindowName(camera));
            if (includeWindow == null)
            {
                includeWindow = CreateDefaultMotionDetectionWindow(camera, GetIncludeWindowName(camera));
            }

            // Edges become a position and a size. Example for the default window: Left 100, Right
            // 9899 gives width 9799, and likewise a height of 9799.
            var includeRectangle = new Rectangle(includeWindow.Left, includeWindow.Top,
                includeWindow.Right - includeWindow.Left, includeWindow.Bottom - includeWindow.Top);
            var excludeRectangle = Rectangle.Empty;
            if (excludeWindow != null)
            {
                excludeRectangle = new Rectangle(excludeWindow.Left, excludeWindow.Top,
                    excludeWindow.Right - excludeWindow.Left, excludeWindow.Bottom - excludeWindow.Top);
            }

            // Sensitivity is derived only from the include window; the exclude window's values do
            // not affect it.
            var vmdSensitivity = this.videoMotionSensitivityHandler.GetMotionDetectionSensitivity(includeWindow);
            return new Vmd1Configuration(includeRectangle, excludeRectangle, vmdSensitivity);
        }

        /// <summary>
        /// A missing include window is added with Id "1" and no group. An existing one keeps its Id
        /// and Group, so the set request targets the same device group.
        /// </summary>
        private Task SetOrAddIncludeWindowAsync(VapixCamera camera, MotionDetectionWindow includeWindow,
            Vmd1Configuration settings, CancellationToken ct)
        {
            if (includeWindow == null)
            {
                return AddMotionDetectionWindowAsync(camera, CreateIncludeWindowFromSettings(settings, camera, null), ct);
            }

            var updatedIncludeWindow = CreateIncludeWindowFromSettings(settings, camera, includeWindow);
            return SetMotionDetectionWindowAsync(camera, updatedIncludeWindow, ct);
        }

        private async Task UpdateExcludeWindowAsync(VapixCamera camera, MotionDetectionWindow currentExcludeWindow,
            Vmd1Configuration settings, CancellationToken ct)
        {
            // Rectangle.Empty in the settings means "no exclude window": an existing one is
            // removed, otherwise nothing happens. Any other rectangle, even a zero-sized one away
            // from the origin, is written.
            if (settings.ExcludeWindow == Rectangle.Empty)
            {
                if (currentExcludeWindow != null)
                {
                    await RemoveMotionDetectionWindowAsync(camera, currentExcludeWindow, ct);
                }
            }
            else
            {
                var newExcludeWindow = CreateExcludeWindowFromSettings(camera, currentExcludeWindow, settings);
                if (currentExcludeWindow == null)
                {
                    await AddMotionDetectionWindowAsync(camera, newExcludeWindow, ct);
                }
                else
                {
                    await SetMotionDetectionWindowAsync(camera, newExcludeWindow, ct);
                }
            }
        }

        /// <summary>
        /// The window's Id must parse as an integer, otherwise VapixProtocolException is thrown.
        /// This includes the empty Id given to groups without the "Motion.M" prefix. Id 3 removes
        /// the group "Motion.M3".
        /// </summary>
        private Task RemoveMotionDetectionWindowAsync(VapixVideoSource device,
                    MotionDetectionWindow motionDetectionWindow, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(motionDetectionWindow);
            Log.Info("Removing the motion detection window on {0}, video source index: {1}", device,
                device.VideoSourceIndex);

            int winIndex;
            if (!Int32.TryParse(motionDetectionWindow.Id, out winIndex))
            {
                throw new VapixProtocolException(motionDetectionWindow.Id);
            }

            var parameters = new[] { "Motion.M" + winIndex };
            return this.paramClient.RemoveParametersAsync(device, parameters, ct);
        }

        /// <summary>
        /// Every key in the collection ending in ".Name" counts as a group, whatever section it
        /// belongs to. The group is the text before the first ".Name", e.g. "Motion.M2.Name" gives
        /// "Motion.M2".
        /// </summary>
        private static IEnumerable<string> GetMotionDetectionGroups(NameValueCollection parameters)
        {
            IList<string> motionGroups = new List<string>();
            foreach (var param in parameters.AllKeys)
            {
                if (param.EndsWith(".Name", StringComparison.CurrentCulture))
                {
                    var index = param.IndexOf(".Name", StringComparison.CurrentCulture);
                    motionGroups.Add(param.Substring(0, index));
                }
            }

            return motionGroups;
        }

        /// <summary>
        /// A null sequence gives string.Empty, but an empty sequence gives null, because
        /// FirstOrDefault finds nothing.
        /// </summary>
        private static string ParamToString(IEnumerable<string> names)
        {
            return (names != null) ? names.FirstOrDefault() : string.Empty;
        }

        /// <summary>
        /// Only the first value is parsed. A null sequence, an empty sequence or a non-numeric
        /// value all give 0.
        /// </summary>
        private static int ParamToInt(IEnumerable<string> names)
        {
            int parsedParamValue;
            return Int32.TryParse(names == null ? string.Empty : names.FirstOrDefault(), out parsedParamValue)
                ? parsedParamValue
                : 0;
        }

        /// <summary>
        /// The handler turns the requested sensitivity into object size, history and sensitivity
        /// values, and may receive a null window. Rectangle edges map directly: Right is Left plus
        /// Width, Bottom is Top plus Height.
        /// </summary>
        private MotionDetectionWindow CreateIncludeWindowFromSettings(Vmd1Configuration settings, VapixCamera camera,
            MotionDetectionWindow includeWindow)
        {
            var vmdSensitivity = this.videoMotionSensitivityHandler.GetVideoMotionSensitivity(settings.Sensitivity, includeWindow);
            var updatedIncludeWindow = new MotionDetectionWindow(
                includeWindow != null ? includeWindow.Id : DefaultId,
                includeWindow != null ? includeWindow.Group : null,
                GetIncludeWindowName(camera),
                false,
                vmdSensitivity.ObjectSize,
                vmdSensitivity.History,
                vmdSensitivity.Sensitivity,
                settings.IncludeWindow.Left,
                settings.IncludeWindow.Right,
                settings.IncludeWindow.Top,
                settings.IncludeWindow.Bottom,
                camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
            return updatedIncludeWindow;
        }

        /// <summary>
        /// An existing exclude window keeps its Id and its object size, history and sensitivity;
        /// otherwise Id "1" and zeros are used. Group is always passed as null, and only the
        /// rectangle comes from the settings.
        /// </summary>
        private MotionDetectionWindow CreateExcludeWindowFromSettings(VapixCamera camera,
            MotionDetectionWindow excludeWindow,
            Vmd1Configuration settings)
        {
            var updatedExcludeWindow = new MotionDetectionWindow(
                excludeWindow != null ? excludeWindow.Id : DefaultId,
                null,
                GetExcludeWindowName(camera),
                true,
                excludeWindow != null ? excludeWindow.ObjectSize : DefaultExcludeWindowObjectSize,
                excludeWindow != null ? excludeWindow.History : DefaultExcludeWindowHistory,
                excludeWindow != null ? excludeWindow.Sensitivity : DefaultExcludeWindowSensitivity,
                settings.ExcludeWindow.Left,
                settings.ExcludeWindow.Right,
                settings.ExcludeWindow.Top,
                settings.ExcludeWindow.Bottom,
                camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
            return updatedExcludeWindow;
        }

        /// <summary>
        /// Example: "Motion.M12" gives "12". The Id is the text after the first eight characters,
        /// so the prefix is taken to be at the start.
        /// </summary>
        private static string GetIdFromGroup(string group)
        {
            if (group.IndexOf("Motion.M", StringComparison.Ordinal) < 0)
            {
                // No ID assigned.
                return string.Empty;
            }

            return group.Substring("Motion.M".Length);
        }

        /// <summary>
        /// Uses the same naming scheme as the include window, based on the exclude setting: suffix
        /// VideoSourceIndex + 1 on multi-port, non-multi-view cameras.
        /// </summary>
        private string GetExcludeWindowName(VapixCamera camera)
        {
            if (camera.IsMultiplePortButNotMultipleView)
            {
                return this.excludeMotionWindowNameSetting.Value + (camera.VideoSourceIndex + 1);
            }

            return this.excludeMotionWindowNameSetting.Value;
        }
    }
}
