/*
 * Caches device parameters by keeping one parameter-fetch task per CameraId in a dictionary, so
 * every caller of GetParametersAsync gets the same task until it is replaced or removed.
 * AddCameras and GetRefreshedParametersAsync start a fetch that reads a fixed parameter list, then
 * the PTZ capabilities, then the resolutions. ParseParameters turns these into a CachedParameters,
 * and TrySetOutcome passes that result to the stored task. On a VapixException the current task
 * faults, and a retry task that shares the same CancellationTokenSource replaces the dictionary
 * entry and first waits reconnectInterval. Every dictionary access happens under syncRoot, and
 * RemoveCameras cancels entries so that pending retries end with CameraRemovedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.MotionDetection;
using Telvonex.Core;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Dewarp;
using Telvonex.Vapix;
using Telvonex.Vapix.Ptz;
using IResolutionsService = CameraCompanion.Media.StreamProfiles.Resolutions.IResolutionsService;

namespace CameraCompanion.Devices.Parameters.Private
{
	using Parameters = Telvonex.Vapix.Parameters;

	/// <summary>
	/// Cache for retreiving parameters from devices.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The caching is being redesigned.")]
	[SingleInstance]
	internal class DeviceParametersCache : IDeviceParametersCache
	{
		/// <summary>
		/// Retry delay in seconds; the constructor converts it to a TimeSpan, and it is awaited
		/// before each new fetch attempt after a VapixException.
		/// </summary>
		private const double DefaultReconnectInterval = 10; //seconds
		/// <summary>
		/// Assumed source count when ImageSource.NbrOfSources cannot be parsed; a device counts as
		/// multi-source only above this value.
		/// </summary>
		private const int DefaultVideoSourceCount = 1;
		/// <summary>
		/// Compared case-sensitively with the LightControl and MultiConfiguration values; any other
		/// text, or a missing parameter, means unsupported.
		/// </summary>
		private const string Yes = "yes";
		private const string ViewAreaEnabled = "Image.*.Enabled";
		private const string PtzLimits = "PTZ.Limit.L5";
		/// <summary>
		/// Angles in degrees used to match tilt and pan limits and the tilt orientation value;
		/// Ninety * 2 gives the 180 degree pan bounds.
		/// </summary>
		private const int Ninety = 90;
		private const int MinusNinety = -90;
		private const int Zero = 0;

		/// <summary>
		/// Creates a new cache for camera parameters.
		/// </summary>
		/// <param name="paramClient">Http client for getting device param strings.</param>
		/// <param name="parametersParser">Parser for requested parameters</param>
		/// <param name="ptzClient">Ptz control client.</param>
		/// <param name="resolutionsService">Service to read supported resolutions. Can be null before first use.</param>
		/// <param name="vmdSupportService">Service to know which tpye of Vmd that is supported by a certain device.</param>
		/// <param name="reconnectInterval">The interval before retrying to get cameera parameters after an exception.</param>
		public DeviceParametersCache(IDeviceParamClient paramClient, IVapixParametersParser parametersParser,
			IPtzClient ptzClient, IResolutionsService resolutionsService, IVmdSupportService vmdSupportService, ICameraService cameraService,
			double reconnectInterval = DefaultReconnectInterval)
		{
			// Zero or negative intervals are rejected; the default gives a 10 second wait between
			// attempts.
			Parameter.Requires(reconnectInterval > 0);

			this.paramClient = paramClient;
			this.parametersParser = parametersParser;
			this.ptzClient = ptzClient;
			this.resolutionsService = resolutionsService;
			this.vmdSupportService = vmdSupportService;
			this.cameraService = cameraService;
			this.reconnectInterval = TimeSpan.FromSeconds(reconnectInterval);
			// Starts empty; entries appear only through AddCameras or GetRefreshedParametersAsync.
			parameterTasks = new Dictionary<CameraId, CancelableTask>();
		}

		/// <summary>
		/// Pairs the stored task with the token source that cancels its fetch; a retry keeps the
		/// same source, so one Cancel stops the fetch and every retry after it.
		/// </summary>
		private class CancelableTask
		{
			public CancelableTask(Task<CachedParameters> task, CancellationTokenSource cts)
			{
				Task = task;
				CancellationTokenSource = cts;
			}

			public Task<CachedParameters> Task { get; private set; }

			public CancellationTokenSource CancellationTokenSource { get; private set; }
		}

		private readonly IDeviceParamClient paramClient;
		private readonly IVapixParametersParser parametersParser;
		private readonly IPtzClient ptzClient;
		private readonly TimeSpan reconnectInterval;
		private readonly IResolutionsService resolutionsService;
		private readonly IVmdSupportService vmdSupportService;
		private readonly ICameraService cameraService;
		/// <summary>
		/// One entry per camera id, read and written only while syncRoot is held, including from
		/// CreateCameraTaskSource, which takes no lock itself.
		/// </summary>
		private readonly Dictionary<CameraId, CancelableTask> parameterTasks;
		private readonly object syncRoot = new object();
		/// <summary>
		/// Base list sent for every camera; sensor aspect ratio and tilt orientation are always
		/// requested for image source 0, whatever the camera's video source index.
		/// </summary>
		private readonly List<string> requestParameters = new List<string>
		{
			Parameters.Brand.ProdType,
			Parameters.Properties.System.SerialNumber,
			Parameters.ImageSource.I(0).Sensor.AspectRatio,
			Parameters.ImageSource.I(0).CameraTiltOrientation,
			Parameters.ImageSource.NbrOfSources,
			Parameters.Properties.Firmware.Version,
			Parameters.Properties.Image.NbrOfViews,
			Parameters.Properties.Image.Dewarp,
			Parameters.PIRSensor.Sensitivity,
			Parameters.Properties.EmbeddedDevelopment.Version,
			Parameters.Properties.LightControl.LightControl,
			Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration,
			PtzLimits,
			ViewAreaEnabled};

		/// <summary>
		/// Gets updated parameters for the device with specified id.
		/// </summary>
		/// <param name="cameraId">The device Id in the camera list.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>A task containing the updated cached parameters.</returns>
		public Task<CachedParameters> GetRefreshedParametersAsync(CameraId cameraId, CancellationToken ct)
		{
			lock (syncRoot)
			{
				//When the task is done in CachedParameters we retreive the serial number
				//and do not need to be connected to the user anymore.
				Camera camera = cameraService.TryGetCamera(cameraId);
				// A camera unknown to cameraService gets a faulted task, and its cache entry, if
				// any, is left untouched.
				if (camera != null)
				{
					CancelableTask task;
					if (parameterTasks.TryGetValue(cameraId, out task))
					{
						// Cancelling the old token stops its fetch or pending retry before the new
						// task overwrites the entry; callers already holding the old task are not
						// moved to the new one.
						task.CancellationTokenSource.Cancel();
					}
					// The new fetch is linked to ct, so either the caller's token or a later
					// Cancel from this class stops it.
					CreateCameraTask(camera, ct);
				}
				else
				{
					return TaskBuilder.FromException<CachedParameters>(new CameraRemovedException("Camera missing in camera service"));
				}
				// Returns the task that CreateCameraTask has just stored; the lock is reentrant,
				// so this nested call does not block.
				return GetParametersAsync(cameraId);
			}
		}

		/// <summary>
		/// Gets cached parameters for a device.
		/// </summary>
		/// <param name="cameraId">CameraId.</param>
		/// <returns>A task containing the cached parameters. If the device has been added multiple times, the
		/// same task will be returned to all callers until the parameters have been successfully cached. If parameters
		/// could not be obtained the exception will be the same for all callers.</returns>
		public Task<CachedParameters> GetParametersAsync(CameraId cameraId)
		{
			lock (syncRoot)
			{
				CancelableTask task;
				// No fetch is ever started here; a camera that was never added, or has been
				// removed, yields a faulted CameraRemovedException task.
				if (parameterTasks.TryGetValue(cameraId, out task))
				{
					return task.Task;
				}
				return TaskBuilder.FromException<CachedParameters>(new CameraRemovedException("Camera removed"));
			}
		}

		/// <summary>
		/// Removes cached entries for a collection of device ids. Any outstanding task will be cancelled.
		/// </summary>
		/// <param name="cameras">Parameters for a collection of devices.</param>
		public void RemoveCameras(IEnumerable<Camera> cameras)
		{
			lock (syncRoot)
			{
				foreach (Camera camera in cameras)
				{
					CancelableTask task;
					if (parameterTasks.TryGetValue(camera.Id, out task))
					{
						// Cancelling before removal makes a pending retry delay end in
						// CameraRemovedException. It also stops a running fetch from scheduling
						// another retry, because the catch in StartGetCameraParametersAsync then
						// finds no entry.
						task.CancellationTokenSource.Cancel();
						parameterTasks.Remove(camera.Id);
					}
				}
			}
		}

		/// <summary>
		/// Add a collection of devices that should have their parameters cached.
		/// </summary>
		/// <param name="cameras">Parameters for a collection of devices.</param>
		public void AddCameras(IEnumerable<Camera> cameras)
		{
			lock (syncRoot)
			{
				foreach (var camera in cameras)
				{
					// Uses no external token, so only RemoveCameras or a refresh cancels these
					// fetches; an existing entry for the same id is overwritten without its token
					// being cancelled.
					CreateCameraTask(camera, CancellationToken.None);
				}
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "No need to dispose CancellationTokenSource.")]
		private void CreateCameraTask(Camera camera, CancellationToken ct)
		{
			// Linked to ct, so the fetch stops on either the caller's cancellation or this class's
			// Cancel.
			var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
			// The entry is stored before the fetch starts, so GetParametersAsync can return it at
			// once.
			var taskSource = CreateCameraTaskSource(camera, cts);
			taskSource.TrySetOutcome(StartGetCameraParametersAsync(camera, cts.Token));
		}

		private async Task<CachedParameters> StartGetCameraParametersAsync(Camera camera, CancellationToken ct)
		{
			try
			{
				Log.Info("Start get camera parameters on {0}:{1} ", camera.Address, camera.Port);
				VapixDevice device = camera.ToVapixDevice(VapixSecurityMode.Http);
				// Steps run one after another: parameters, then PTZ capabilities, then
				// resolutions, all with the same token.
				NameValueCollection parameters = await GetParametersAsync(device, camera.VideoSourceIndex, ct);

				Log.Info("Get PTZ capabilities on {0}:{1} ", camera.Address, camera.Port);
				PtzCapabilities ptzCapabilities = await GetPtzCapabilitiesAsync(camera, ct);
				IEnumerable<Resolution> resolutions = await resolutionsService.GetResolutionsAsync(device, camera.VideoSourceIndex, ct);

				// A serial number mismatch in ParseParameters throws here, after all three
				// requests have finished.
				return ParseParameters(camera, parameters, ptzCapabilities, resolutions);
			}
			catch (VapixException e)
			{
				Log.Warn("{0} Exception from device {1}", e.GetType(), camera);
				// Retry only while the camera still has an entry whose token has not been
				// cancelled; RemoveCameras and refreshes cancel that token.
				lock (syncRoot)
				{
					CancelableTask task;
					if (parameterTasks.TryGetValue(camera.Id, out task) &&
						!task.CancellationTokenSource.IsCancellationRequested)
					{
						// The retry stores its own task source synchronously while syncRoot is
						// still held, so new callers get the retry task, and this attempt's task
						// faults with the rethrown exception.
						RetryGetCameraParametersAsync(camera, task).FailOnFaulted();
					}
					else
					{
						Log.Warn("Not retrying - camera {0} removed", camera);
					}
					throw;
				}
			}
		}

		private async Task RetryGetCameraParametersAsync(Camera camera, CancelableTask cancelableTask)
		{
			CancellationTokenSource cts = cancelableTask.CancellationTokenSource;
			// Created before the first await, so the dictionary update happens on the calling
			// thread under the caller's lock.
			TaskCompletionSource<CachedParameters> taskSource = CreateCameraTaskSource(camera, cts);
			try
			{
				// Cancellation during the wait throws OperationCanceledException, which is handled
				// below.
				await Task.Delay(reconnectInterval, cts.Token);
				// A further VapixException repeats the cycle, so attempts continue every
				// reconnectInterval until success, cancellation or removal.
				taskSource.TrySetOutcome(StartGetCameraParametersAsync(camera, cts.Token));
			}
			catch (OperationCanceledException)
			{
				Log.Info("Camera removed {0}", camera.SerialNumber);
				// Callers holding this retry task see CameraRemovedException rather than a
				// cancellation.
				taskSource.TrySetException(new CameraRemovedException());
			}
		}

		private TaskCompletionSource<CachedParameters> CreateCameraTaskSource(Camera camera, CancellationTokenSource cts)
		{
			TaskCompletionSource<CachedParameters> taskSource = new TaskCompletionSource<CachedParameters>();
			// Attaches empty handlers for success and for OperationCanceledException,
			// VapixException and CameraRemovedException; any other fault is passed to
			// FailOnFaulted.
			taskSource.Task
				.Then(() => { })
				.Catch().Exception<OperationCanceledException>(ex => { })
				.Catch().Exception<VapixException>(ex => { })
				.Catch().Exception<CameraRemovedException>(ex => { })
				.FailOnFaulted();

			// Overwrites any previous entry for the id; callers must hold syncRoot.
			parameterTasks[camera.Id] = new CancelableTask(taskSource.Task, cts);
			return taskSource;
		}


		private async Task<PtzCapabilities> GetPtzCapabilitiesAsync(Camera camera, CancellationToken ct)
		{
			try
			{
				return await ptzClient.GetPtzCapabilitiesAsync(camera.ToVapixVideoSource(), ct);
			}
			catch (VapixException e)
			{
				Log.Info("Failed to get PTZ, camera {0}, error: {1}", camera.Id, e.Message);
				// An HTTP 500 is rethrown, so the whole fetch fails and is retried; any other
				// VapixException is taken to mean no PTZ, with all three capability flags false.
				if (IsInternalServerError(e))
				{
					Log.Info("Camera could be starting retry camera {0}, error: {1}", camera.Id, e.Message);
					throw;
				}
				else
				{
					return new PtzCapabilities(false, false, false);
				}
			}
		}

		private Task<NameValueCollection> GetParametersAsync(VapixDevice device, int videoSourceIndex, CancellationToken ct)
		{
			// Copied so that per-camera additions never change the shared requestParameters list.
			List<string> requestedParameters = new List<string>(requestParameters);
			// View sources above 0 also request their own resolution, which GetViewAspectRatio
			// reads later; for example, index 2 adds Image.I(2).Appearance.Resolution.
			if (videoSourceIndex > 0)
			{
				requestedParameters.Add(Parameters.Image.I(videoSourceIndex).Appearance.Resolution);
			}
			return paramClient.GetParametersAsync(device, requestedParameters, ct);
		}

		/// <summary>
		/// Parses parameters into a cached parameters object.
		/// </summary>
		/// <param name="camera">The device/camera.</param>
		/// <param name="parameters">The colection of parameters to parse.</param>
		/// <param name="ptzCapabilities">The devices PTZ capabilities.</param>
		/// <param name="resolutions">The device resolutions.</param>
		/// <returns>Cached parameters.</returns>
		private CachedParameters ParseParameters(Camera camera, NameValueCollection parameters,
			PtzCapabilities ptzCapabilities, IEnumerable<Resolution> resolutions)
		{
			Log.Info("Retrieved parameters for {0}.", camera);

			// The device value is upper-cased, but camera.SerialNumber is compared as stored; a
			// missing parameter gives null, which matches only a null camera serial.
			string serialNumber = GetSerialNumber(parameters);
			if (serialNumber != camera.SerialNumber)
			{
				Log.Warn("Expected serial {0}, was {1}", camera.SerialNumber, serialNumber);
				throw new NoContactException("A different camera has responded.");
			}
			bool hasMultipleViews = parametersParser.IsMultipleViewDevice(parameters);
			int? sourceCount = parametersParser.GetSourceCount(parameters, hasMultipleViews);
			// When a device reports one source but the camera uses a higher index, the count
			// becomes index + 1; for example, index 2 gives 3. A null count becomes 0 below.
			if (camera.VideoSourceIndex > 0 && sourceCount == 1)
			{
				Log.Warn("Camera is not multiple port/view device but has higher video index");
				sourceCount = camera.VideoSourceIndex + 1;
			}
			AspectRatio nativeAspect = GetNativeAspectRatio(parameters);
			// The view aspect falls back to the native sensor aspect when it cannot be derived.
			AspectRatio viewAspect = GetViewAspectRatio(parameters, camera.VideoSourceIndex, nativeAspect);
			return new CachedParameters(resolutions, sourceCount ?? 0, ptzCapabilities,
				GetPirSupport(parameters), GetApplicationSupport(parameters), GetVmd3Support(parameters), nativeAspect,
				hasMultipleViews, GetTiltOrientation(parameters, camera), GetIsLightSupported(parameters), viewAspect, IsMultiConfigurationSupported(parameters));
		}

		private static bool GetIsLightSupported(NameValueCollection parameters)
		{
			return parameters[Parameters.Properties.LightControl.LightControl] == Yes;
		}

		private static TiltOrientation GetTiltOrientation(NameValueCollection parameters, Camera camera)
		{
			// Orientation applies only when the Dewarp property is present and not blank and the
			// camera uses source 0.
			if (!string.IsNullOrWhiteSpace(parameters[Parameters.Properties.Image.Dewarp]) && camera.VideoSourceIndex == 0)
			{
				string tiltOrientation = parameters[Parameters.ImageSource.I(camera.VideoSourceIndex).CameraTiltOrientation];
				// Without an explicit tilt value, the PTZ L5 limits decide the orientation.
				if (string.IsNullOrWhiteSpace(tiltOrientation))
				{
					return GetTiltOrientationFromMinMaxLimit(parameters);
				}
				return GetTiltOrientationFromTiltOrientationParameter(tiltOrientation);
			}
			return TiltOrientation.NotApplicable;
		}

		private static TiltOrientation GetTiltOrientationFromMinMaxLimit(NameValueCollection parameters)
		{
			int maxTilt;
			int minTilt;
			int maxPan;
			int minPan;
			// Any limit that is missing or not an integer gives NotApplicable.
			if (int.TryParse(parameters[Parameters.PTZ.Limit.L(5).MaxTilt], out maxTilt) &&
				int.TryParse(parameters[Parameters.PTZ.Limit.L(5).MinTilt], out minTilt) &&
				int.TryParse(parameters[Parameters.PTZ.Limit.L(5).MaxPan], out maxPan) &&
				int.TryParse(parameters[Parameters.PTZ.Limit.L(5).MinPan], out minPan))
			{
				// Pan -180 to 180 with tilt -90 to 0 means Ceiling, and with tilt 0 to 90 means
				// Desk; pan and tilt both -90 to 90 mean Wall; any other combination is
				// NotApplicable.
				if (minPan == -Ninety * 2 && maxPan == Ninety * 2)
				{
					if (minTilt == MinusNinety && maxTilt == Zero)
					{
						return TiltOrientation.Ceiling;
					}
					if (minTilt == Zero && maxTilt == Ninety)
					{
						return TiltOrientation.Desk;
					}
				}
				else if (minPan == MinusNinety && maxPan == Ninety && minTilt == MinusNinety && maxTilt == Ninety)
				{
					return TiltOrientation.Wall;
				}
			}
			return TiltOrientation.NotApplicable;
		}

		private static TiltOrientation GetTiltOrientationFromTiltOrientationParameter(string tiltOrientation)
		{
			int result;
			if (int.TryParse(tiltOrientation, out result))
			{
				// -90 gives Ceiling, 0 gives Wall and 90 gives Desk; any other integer, such as
				// 45, or non-numeric text gives NotApplicable.
				switch (result)
				{
					case MinusNinety:
						return TiltOrientation.Ceiling;
					case Zero:
						return TiltOrientation.Wall;
					case Ninety:
						return TiltOrientation.Desk;
				}
			}

			return TiltOrientation.NotApplicable;
		}

		private static bool IsInternalServerError(VapixException e)
		{
			// True only when the inner exception is a WebException carrying an HttpWebResponse
			// with status 500.
			if (e.InnerException != null)
			{
				WebException webException = e.InnerException as WebException;
				if (webException != null)
				{
					HttpWebResponse response = webException.Response as HttpWebResponse;
					if (response != null && response.StatusCode == HttpStatusCode.InternalServerError)
					{
						return true;
					}
				}
			}
			return false;
		}

		private static string GetSerialNumber(NameValueCollection parameters)
		{
			// Returns null when the device did not report a serial number.
			return parameters[Parameters.Properties.System.SerialNumber]?.ToUpperInvariant();
		}

		private static bool GetPirSupport(NameValueCollection parameters)
		{
			int _;
			// PIR counts as supported when the sensitivity value parses as an integer; the value
			// itself is discarded.
			return int.TryParse(parameters[Parameters.PIRSensor.Sensitivity], out _);
		}

		private bool GetApplicationSupport(NameValueCollection parameters)
		{
			Version applicationVersion;
			// A missing or unparsable EmbeddedDevelopment version gives false without asking
			// vmdSupportService.
			return Version.TryParse(parameters[Parameters.Properties.EmbeddedDevelopment.Version],
					out applicationVersion) &&
				vmdSupportService.IsVmd2Supported(applicationVersion, HasMultipleSources(parameters));
		}

		private bool GetVmd3Support(NameValueCollection parameters)
		{
			Version applicationVersion;
			// Uses the same version gate as GetApplicationSupport, and also passes the
			// multi-configuration flag and the product type to the VMD3 check.
			return Version.TryParse(parameters[Parameters.Properties.EmbeddedDevelopment.Version], out applicationVersion) &&
				vmdSupportService.IsVmd3Supported(applicationVersion, HasMultipleSources(parameters), IsMultiConfigurationSupported(parameters), parameters[Parameters.Brand.ProdType]);
		}

		private static bool HasMultipleSources(NameValueCollection parameters)
		{
			// For example, NbrOfSources "4" gives true; an unparsable value counts as 1 and gives
			// false.
			return GetVideoSourceCount(parameters) > DefaultVideoSourceCount;
		}

		private static int GetVideoSourceCount(NameValueCollection parameters)
		{
			string count = parameters[Parameters.ImageSource.NbrOfSources];
			int number;
			if (int.TryParse(count, out number))
			{
				return number;
			}
			else
			{
				// Logged as an error but not thrown; the default count is used instead.
				Log.Error("Could not parse video source count: \"{0}\"", count);
				return DefaultVideoSourceCount;
			}
		}

		private static AspectRatio GetNativeAspectRatio(NameValueCollection parameters)
		{
			return AspectRatioCalculator.ParseAspectRatio(parameters[Parameters.ImageSource.I(0).Sensor.AspectRatio]);
		}

		private static AspectRatio GetViewAspectRatio(NameValueCollection parameters, int videoSourceIndex, AspectRatio nativeAspectRatio)
		{
			AspectRatio viewAspect = AspectRatio.Unknown;
			// Only view sources above 0 have their resolution requested, so source 0 always uses
			// the native aspect.
			if (videoSourceIndex > 0)
			{
				viewAspect = AspectRatioCalculator.ParseResolutionToAspectRatio(parameters[Parameters.Image.I(videoSourceIndex).Appearance.Resolution]);
			}
			if (viewAspect == AspectRatio.Unknown)
			{
				return nativeAspectRatio;
			}
			return viewAspect;
		}

		private static bool IsMultiConfigurationSupported(NameValueCollection parameters)
		{
			string multiConfiguration = Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration;
			return parameters[multiConfiguration] == Yes;
		}
	}
}
