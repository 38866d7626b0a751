namespace CameraCompanion.RemoteAccess.Private
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Threading;
	using System.Threading.Tasks;
	using Telvonex.Core.Contracts;
	using Telvonex.Core.Logging;
	using Telvonex.Vapix.Parameters.Network;
	using Cameras;
	using Devices.Parameters;

	/// <summary>
	/// Reads and writes the camera's NAT traversal enabled parameter, using the strings "yes" and
	/// "no".
	/// </summary>
	internal class GatewayService : IGatewayService
	{
		private const string Yes = "yes";
		private const string No = "no";

		private readonly IDeviceParamClient paramClient;
		private readonly List<string> requestParameters;

		public GatewayService(IDeviceParamClient paramClient)
		{
			this.paramClient = paramClient;
			// Built once and reused by every status query; this class never changes the list after
			// construction.
			this.requestParameters = new List<string> { UPnP.NATTraversal.Enabled };
		}

		/// <summary>
		/// Enables NAT traversal in the camera.
		/// </summary>
		/// <param name="camera">A camera to enable NAT traversal in.</param>
		/// <param name="cancellationToken">A token to cancel the async operation with.</param>
		/// <returns>A task representing the operation.</returns>
		public Task EnableNATTraversalAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken))
		{
			Parameter.RequiresNotNull(camera);
			Log.Info("Enable NAT traversal for: {0}", camera);

			return this.paramClient.SetParametersAsync(camera.ToVapixDevice(), CreateNATTraversalRequest(true), cancellationToken);
		}

		/// <summary>
		/// Disables NAT traversal in the camera.
		/// </summary>
		/// <param name="camera">A camera to disable NAT traversal in.</param>
		/// <param name="cancellationToken">A token to cancel the async operation with.</param>
		/// <returns>A task representing the operation.</returns>
		public Task DisableNATTraversalAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken))
		{
			Parameter.RequiresNotNull(camera);
			Log.Info("Disable NAT Traversal for: {0}", camera);

			return this.paramClient.SetParametersAsync(camera.ToVapixDevice(), CreateNATTraversalRequest(false), cancellationToken);
		}

		/// <summary>
		/// Checks if NAT traversal is enabled in the camera.
		/// </summary>
		/// <param name="camera">A camera to check NAT traversal for.</param>
		/// <param name="cancellationToken">A token to cancel the async operation with.</param>
		/// <returns>A task that returns the status about NATTraversal.Enabled</returns>
		public Task<bool> IsNATEnabledAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken))
		{
			Parameter.RequiresNotNull(camera);

			return this.paramClient.GetParametersAsync(camera.ToVapixDevice(), this.requestParameters, cancellationToken)
				.Then(result => IsNATEnabled(result));
		}

		private static bool IsNATEnabled(NameValueCollection nameValueCollection)
		{
			// Only an exact, case-sensitive "yes" counts as enabled; a missing parameter reads as
			// null and reports false.
			return nameValueCollection[UPnP.NATTraversal.Enabled] == Yes;
		}

		private static NameValueCollection CreateNATTraversalRequest(bool enabled)
		{
			var request = new NameValueCollection();

			// The collection is new, so the key holds exactly one value.
			request.Add(UPnP.NATTraversal.Enabled, enabled ? Yes : No);

			return request;
		}
	}
}
