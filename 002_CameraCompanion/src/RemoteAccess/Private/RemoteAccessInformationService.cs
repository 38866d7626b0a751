namespace CameraCompanion.RemoteAccess.Private
{
	using System;
	using Cameras;

	/// <summary>
	/// Tells a camera reached through remote access from one on the network: remote access names a device by a host name in
	/// the remote access domain (its serial number and the serial number's hash, under the top-level domain name of the
	/// setting), which the remote access proxy serves.
	/// </summary>
	internal class RemoteAccessInformationService : IRemoteAccessInformationService
	{
		private readonly IRemoteAccessTopLevelDomainNameSetting domainNameSetting;

		public RemoteAccessInformationService(IRemoteAccessTopLevelDomainNameSetting domainNameSetting)
		{
			this.domainNameSetting = domainNameSetting;
		}

		/// <summary>
		/// Checks if the camera is reached through remote access.
		/// </summary>
		/// <param name="camera">The camera of interest.</param>
		/// <returns><c>true</c> when the camera's address is in the remote access domain; otherwise <c>false</c>.</returns>
		public bool IsRemote(Camera camera)
		{
			return IsRemote(camera.Address);
		}

		/// <summary>
		/// Checks if an address is a device's address in the remote access domain.
		/// </summary>
		/// <param name="address">A device address.</param>
		/// <returns><c>true</c> for a host name in the remote access domain; otherwise <c>false</c>.</returns>
		public bool IsRemote(string address)
		{
			if (string.IsNullOrEmpty(address))
			{
				return false;
			}

			return address.EndsWith("." + this.domainNameSetting.Value, StringComparison.OrdinalIgnoreCase);
		}
	}
}
