/*
 * Turns a camera's TelvonexNS registration on or off and keeps its TelvonexNS Enabled parameter in
 * step. Each change first calls the TelvonexNS client with the camera's own device credentials and
 * retries with the root device if that call throws a VapixException. It then writes "yes" or "no"
 * to the parameter through the param client. The status check reads only that parameter back and
 * does not ask the TelvonexNS client.
 */
namespace CameraCompanion.RemoteAccess.Private
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Threading;
	using System.Threading.Tasks;
	using Telvonex.Core.Contracts;
	using Telvonex.Core.Logging;
	using Telvonex.Vapix;
	using Telvonex.Vapix.TelvonexNS;
	using Telvonex.Vapix.Parameters.Network;
	using Cameras;
	using Devices.Parameters;

	/// <summary>
	/// A service class that handles TelvonexNS operations
	/// </summary>
	internal class TelvonexNSService : ITelvonexNSService
	{
		private readonly ITelvonexNSClient telvonexNSClient;
		private readonly IDeviceParamClient paramClient;
		private const string Yes = "yes";
		private const string No = "no";

		public TelvonexNSService(ITelvonexNSClient telvonexNSClient, IDeviceParamClient paramClient)
		{
			this.telvonexNSClient = telvonexNSClient;
			this.paramClient = paramClient;
		}

		/// <summary>
		/// Enable TelvonexNS with as a async method
		/// </summary>
		/// <param name="camera">The camera of interest</param>
		/// <param name="ct">A cancellation token.</param>
		public async Task EnableTelvonexNSAsync(Camera camera, CancellationToken ct = default(CancellationToken))
		{
			Parameter.RequiresNotNull(camera);

			Log.Info("Enable TelvonexNS in: {0}", camera);

			var device = camera.ToVapixDevice();

			try
			{
				// A VapixException from this call or from the parameter write below is caught, so
				// the root path registers again before writing the parameter.
				await this.telvonexNSClient.RegisterAsync(device, ct);
				Log.Info("Set TelvonexNS Enabled Yes in: {0}", camera);
				// CancellationToken.None here means cancelling ct after registration has succeeded
				// does not stop the Enabled flag from being written.
				await this.paramClient.SetParametersAsync(device, CreateTelvonexNsRequest(true), CancellationToken.None);
				// Returning here skips the root-user fallback below.
				return;
			}
			catch (VapixException exception)
			{
				Log.Info("Error when trying to enable TelvonexNS in {0}. {1}", camera, exception.Message);
			}

			Log.Info("Enable TelvonexNS with root user in: {0}", camera);

			// This call has no catch, so a second failure propagates and the Enabled parameter is
			// left unchanged.
			await this.telvonexNSClient.RegisterAsync(device.ToRootDevice(), ct);

			Log.Info("Enabled TelvonexNS in: {0}", camera);

			Log.Info("Set TelvonexNS Enabled Yes in: {0}", camera);
			await this.paramClient.SetParametersAsync(device, CreateTelvonexNsRequest(true), CancellationToken.None);
		}

		/// <summary>
		/// Disable TelvonexNS with as a async method
		/// </summary>
		/// <param name="camera">The camera of interest</param>
		/// <param name="ct">A cancellation token.</param>
		public async Task DisableTelvonexNSAsync(Camera camera, CancellationToken ct = default(CancellationToken))
		{
			// Set only when the first unregister throws a VapixException, so the root retry runs
			// at most once.
			var retryWithRootUser = false;
			Parameter.RequiresNotNull(camera);

			Log.Info("Disable TelvonexNS in: {0}", camera);

			var device = camera.ToVapixDevice();

			try
			{
				await this.telvonexNSClient.UnregisterAsync(device, ct);

				Log.Info("Set TelvonexNS Enabled No in: {0}", camera);
			}
			catch (VapixException exception)
			{
				retryWithRootUser = true;
				Log.Info("Error when trying to disable TelvonexNS in {0}. {1}", camera, exception.Message);
			}

			if (retryWithRootUser)
			{
				Log.Info("Disable TelvonexNS with root user in: {0}", camera);

				// A failure here propagates, so the parameter write below is skipped and the flag
				// keeps its old value.
				await this.telvonexNSClient.UnregisterAsync(device.ToRootDevice(), ct);

				Log.Info("Disabled TelvonexNS in: {0}", camera);
			}

			Log.Info("Set TelvonexNS Enabled No in: {0}", camera);
			// Reached after either path has unregistered, and not cancellable through ct.
			await this.paramClient.SetParametersAsync(device, CreateTelvonexNsRequest(false), CancellationToken.None);
		}

		/// <summary>
		/// Checks if TelvonexNS is enabled as a async method
		/// </summary>
		/// <param name="camera">The camera of interest</param>
		/// <param name="ct">A cancellation token.</param>
		public Task<bool> IsTelvonexNSEnabledAsync(Camera camera, CancellationToken ct = default(CancellationToken))
		{
			Parameter.RequiresNotNull(camera);

			// The comparison is exact and case sensitive: "yes" gives true, while "Yes", "no" or a
			// missing entry (null from the collection) gives false.
			return this.paramClient.GetParametersAsync(camera.ToVapixDevice(), new List<string> { TelvonexNS.Enabled }, ct)
				.Then(parameters => parameters[TelvonexNS.Enabled] == Yes);
		}

		/// <summary>
		/// Builds a single-entry collection holding the lowercase "yes" or "no" that
		/// IsTelvonexNSEnabledAsync compares against.
		/// </summary>
		private static NameValueCollection CreateTelvonexNsRequest(bool isEnabled)
		{
			var request = new NameValueCollection();

			request.Add(TelvonexNS.Enabled, isEnabled ? Yes : No);

			return request;
		}
	}
}
