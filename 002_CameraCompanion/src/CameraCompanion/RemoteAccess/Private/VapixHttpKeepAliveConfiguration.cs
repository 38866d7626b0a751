namespace CameraCompanion.RemoteAccess.Private
{
	using Telvonex.Vapix.Common.Net;

	/// <summary>
	/// Manages the keep alive mechanism for HTTP request to vapix.
	/// </summary>
	internal class VapixHttpKeepAliveConfiguration : IHttpKeepAliveConfiguration
	{
		private readonly IRemoteAccessInformationService remoteAccessInformationService;

		/// <summary>
		/// Initializes a new instance of the <see cref="VapixHttpKeepAliveConfiguration"/> class.
		/// </summary>
		public VapixHttpKeepAliveConfiguration(IRemoteAccessInformationService remoteAccessInformationService)
		{
			this.remoteAccessInformationService = remoteAccessInformationService;
		}

		/// <summary>
		/// Determine whether or not to use keep alive.
		/// </summary>
		/// <param name="address">Decive address.</param>
		/// <returns><c>false</c> for remote devices; otherwise <c>true</c>.</returns>
		public bool UseKeepAlive(string address)
		{
			// Keep-alive is off only when IsRemote reports the address as remote; every other
			// address keeps connections open for reuse.
			if (this.remoteAccessInformationService.IsRemote(address))
			{
				return false;
			}

			return true;
		}
	}
}
