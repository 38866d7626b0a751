/*
 * Installs, starts, stops, uninstalls and looks up one named application on a camera device
 * through an application client, and turns the client's results into a CameraApplicationStatus.
 * Subclasses supply the application name and the name of the embedded resource holding its
 * package, which the resource loader opens as a stream. InstallAndStartAsync first lists the
 * installed applications, then either starts the existing one or uploads the package and starts
 * it. Install, stop and uninstall catch VapixException and report NoContact, InvalidCredentials or
 * Error instead of throwing, while IsApplicationInstalledAsync lets exceptions reach its caller.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using Common.FileSystem;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
	internal abstract class CameraApplicationService : ICameraApplicationService
	{
		private readonly IApplicationClient applicationClient;
		private readonly IAssemblyResourceLoader assemblyResourceLoader;

		protected CameraApplicationService(IApplicationClient applicationClient,
		                                   IAssemblyResourceLoader assemblyResourceLoader)
		{
			this.applicationClient      = applicationClient;
			this.assemblyResourceLoader = assemblyResourceLoader;
		}

		/// <summary>
		/// Compared exactly against installed application names, and sent as the target of the
		/// start, stop and remove requests.
		/// </summary>
		protected abstract string ApplicationName { get; }

		/// <summary>
		/// Resource name passed to the assembly resource loader to get the package stream that
		/// UploadApplicationAsync sends to the device.
		/// </summary>
		protected abstract string FileName { get; }

		public async Task<CameraApplicationStatus> InstallAndStartAsync(VapixDevice device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			Log.Info("Installing and starting {0} application on {1}", ApplicationName, device);
			try
			{
				var isApplicationInstalled = false;
				// A protocol error while listing is tolerated: the flag stays false, so the code
				// goes on to upload, and the upload path also starts the application. Any other
				// VapixException from the listing reaches the outer catch and ends the operation.
				try
				{
					isApplicationInstalled = await IsApplicationInstalledAsync(device, ct);
				}
				catch (VapixProtocolException e)
				{
					Log.Warn(
						"Protocol error on {0} when listing installed applications." +
						"Trying to install {1} anyway, {2}", device, ApplicationName, e);
				}

				// Only one task is created: an installed application is just started, otherwise
				// UploadApplicationAsync uploads it and then calls StartApplicationAsync itself.
				Task<CameraApplicationStatus> installTask = isApplicationInstalled
					? StartApplicationAsync(device, ct)
					: UploadApplicationAsync(device, ct);

				return await installTask;
			}
			catch (VapixException e)
			{
				// CallerMemberName fills in "InstallAndStartAsync" here, so the warning names the
				// operation that failed, e.g. "No contact on {0} when in InstallAndStartAsync
				// method, {1}".
				return GetStatusFromVapixException(device, e);
			}
		}

		public async Task<CameraApplicationStatus> UninstallAsync(VapixDevice device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			Log.Info("Uninstalling {0} application on {1}", ApplicationName, device);

			ApplicationControlResult removeResult;
			try
			{
				removeResult = await applicationClient.RemoveApplicationAsync(device, ApplicationName, ct);
			}
			catch (VapixException e)
			{
				return GetStatusFromVapixException(device, e);
			}

			// Reached only when the remove call returned a result; exceptions were already mapped
			// above.
			return ParseCameraApplicationStatusFromRemoveResult(device, removeResult);
		}

		public async Task<CameraApplicationStatus> StopAsync(VapixDevice device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			Log.Info("Stopping the {0} application on {1}", ApplicationName, device);

			ApplicationControlResult stopResult;
			try
			{
				stopResult = await applicationClient.StopApplicationAsync(device, ApplicationName, ct);
			}
			catch (VapixException e)
			{
				return GetStatusFromVapixException(device, e);
			}

			return ParseCameraApplicationStatusFromStopResult(device, stopResult);
		}

		/// <summary>
		/// Unlike the other public operations, this does not catch VapixException;
		/// InstallAndStartAsync catches the protocol error itself and leaves any other
		/// VapixException to its outer catch.
		/// </summary>
		public async Task<bool> IsApplicationInstalledAsync(VapixDevice device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			Log.Info("Checking if the {0} application is installed on {1}", ApplicationName, device);

			var applications = await applicationClient.ListInstalledApplicationsAsync(device, ct);
			return IsApplicationInstalled(applications);
		}

		protected virtual async Task<CameraApplicationStatus> StartApplicationAsync(VapixDevice device, CancellationToken ct)
		{
			ApplicationControlResult startResult = await applicationClient.StartApplicationAsync(device, ApplicationName, ct);

			// AlreadyStarted counts as success, so calling InstallAndStartAsync on an application
			// that is already running still yields Ok.
			bool successfullyStarted = startResult == ApplicationControlResult.Ok
			                           || startResult == ApplicationControlResult.AlreadyStarted;

			if (successfullyStarted)
			{
				return CameraApplicationStatus.Ok;
			}

			Log.Warn("Failed to start {0} on {1}, error code {2}", ApplicationName, device, startResult);
			return CameraApplicationStatus.Error;
		}

		protected virtual async Task<CameraApplicationStatus> UploadApplicationAsync(VapixDevice device,
		                                                                             CancellationToken ct)
		{
			Log.Info("Uploading the {0} application on {1}", ApplicationName, device);
			ApplicationUploadResult uploadResult;
			// The resource stream is disposed as soon as the upload call completes, before the
			// start request is sent.
			using (Stream resourceStream = GetVideoMotionApplicationStream())
			{
				uploadResult = await applicationClient.UploadApplicationAsync(device, resourceStream, ct);
			}

			// Any upload result other than Ok ends here without trying to start the application.
			if (uploadResult != ApplicationUploadResult.Ok)
			{
				Log.Warn("Failed to upload {0} on {1}, error code {2}", ApplicationName, device, uploadResult);
				return CameraApplicationStatus.Error;
			}

			return await StartApplicationAsync(device, ct);
		}

		private bool
			IsApplicationInstalled(System.Collections.Generic.IEnumerable<CameraApplication> applications)
		{
			System.Collections.Generic.
				IEnumerable<CameraApplication> app = applications;
			// Exact, case-sensitive comparison of each name with ApplicationName; an empty list
			// gives false, which leads InstallAndStartAsync to upload.
			return System.Linq.Enumerable.
				Any(app, (app_) => app_.Name == ApplicationName);
		}

		private CameraApplicationStatus ParseCameraApplicationStatusFromStopResult(
			VapixDevice device, ApplicationControlResult stopResult)
		{
			// For stop only Ok counts as success; unlike start, no "already stopped" result is
			// accepted, so any other result is logged and reported as Error.
			if (stopResult == ApplicationControlResult.Ok)
			{
				return CameraApplicationStatus.Ok;
			}

			Log.Warn("Failed to stop {0} application on {1}, error code {2}",
			         ApplicationName, device, stopResult);

			return CameraApplicationStatus.Error;
		}

		private CameraApplicationStatus ParseCameraApplicationStatusFromRemoveResult(VapixDevice device,
			                                                                 ApplicationControlResult removeResult)
		{
			// NotFound counts as success, so uninstalling an application that is not on the device
			// reports Ok.
			if (removeResult == ApplicationControlResult.Ok
			    || removeResult == ApplicationControlResult.NotFound)
			{
				return CameraApplicationStatus.Ok;
			}

			Log.Warn("Error when removing {0} application on {1}, error code {2}",
			         ApplicationName, device, removeResult);
			return CameraApplicationStatus.Error;
		}

		private Stream GetVideoMotionApplicationStream()
		{
			return assemblyResourceLoader.GetResourceStreamFromName(FileName);
		}

		/// <summary>
		/// The type checks run in order: NoContactException first, then
		/// InvalidCredentialsException; any other VapixException subtype is reported as Error.
		/// </summary>
		private static CameraApplicationStatus GetStatusFromVapixException(VapixDevice device, VapixException e,
			                                                               [CallerMemberName] string callerName = "")
		{
			// The caller's name is joined into the template text, leaving {0} for the device and
			// {1} for the exception.
			string messageTemplate = "on {0} when in " + callerName + " method, {1}";
			if (e is NoContactException)
			{
				Log.Warn("No contact " + messageTemplate, device, e);
				return CameraApplicationStatus.NoContact;
			}

			if (e is InvalidCredentialsException)
			{
				Log.Warn("Invalid credentials " + messageTemplate, device, e);
				return CameraApplicationStatus.InvalidCredentials;
			}

			Log.Warn("Unknown error " + messageTemplate, device, e);
			return CameraApplicationStatus.Error;
		}
	}
}
