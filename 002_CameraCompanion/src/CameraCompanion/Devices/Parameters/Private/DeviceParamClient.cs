/*
 * Adapts an injected parameter client to the device-facing interface by forwarding each call
 * unchanged, passing UserGroup.Unknown as the user group everywhere except the GetParametersAsync
 * overload that takes one explicitly. It keeps no state beyond the wrapped client and transforms
 * no results. Returned tasks, cancellation and failures therefore come straight from that client.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.Param;
using Telvonex.Vapix.Param.ParameterDefinitions;

namespace CameraCompanion.Devices.Parameters.Private
{
	internal class DeviceParamClient : IDeviceParamClient
	{
		/// <summary>
		/// The only collaborator, set once in the constructor; every method delegates to it.
		/// </summary>
		private readonly IParamClient paramClient;

		public DeviceParamClient(IParamClient paramClient)
		{
			this.paramClient = paramClient;
		}

		public Task<NameValueCollection> GetAllParametersAsync(VapixDevice device, CancellationToken ct)
		{
			return paramClient.GetAllParametersAsync(device, UserGroup.Unknown, ct);
		}

		public Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct)
		{
			return paramClient.GetParametersAsync(device, userGroup, parameters, ct);
		}

		/// <summary>
		/// Routes through the explicit-group overload rather than the wrapped client directly, so
		/// both overloads share one call path.
		/// </summary>
		public Task<NameValueCollection> GetParametersAsync(VapixDevice device, IList<string> parameters, CancellationToken ct)
		{
			return GetParametersAsync(device, UserGroup.Unknown, parameters, ct);
		}

		public Task SetParametersAsync(VapixDevice device, NameValueCollection parameters, CancellationToken ct)
		{
			return paramClient.SetParametersAsync(device, UserGroup.Unknown, parameters, ct);
		}

		/// <summary>
		/// Differs from SetParametersAsync only in which method of the wrapped client it calls;
		/// what failures are tolerated is decided there.
		/// </summary>
		public Task TrySetParametersAsync(VapixDevice device, NameValueCollection parameters, CancellationToken ct)
		{
			return paramClient.TrySetParametersAsync(device, UserGroup.Unknown, parameters, ct);
		}

		/// <summary>
		/// The string result from the wrapped client is returned as is.
		/// </summary>
		public Task<string> AddParametersAsync(VapixDevice device, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct)
		{
			return paramClient.AddParametersAsync(device, UserGroup.Unknown, parentGroup, parameterTemplate, parameters, ct);
		}

		public Task RemoveParametersAsync(VapixDevice device, IList<string> parameters, CancellationToken ct)
		{
			return paramClient.RemoveParametersAsync(device, UserGroup.Unknown, parameters, ct);
		}

		public Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, string filter, CancellationToken ct)
		{
			return paramClient.GetParameterDefinitionsAsync(device, UserGroup.Unknown, filter, ct);
		}
	}
}
