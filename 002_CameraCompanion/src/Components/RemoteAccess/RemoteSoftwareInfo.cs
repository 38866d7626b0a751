/*
 * Supplies the software name reported over remote access, rebuilt on every read. The executing
 * assembly's four-part version is formatted with a localized resource pattern and then inserted
 * into a fixed product-name pattern.
 */
using System.Globalization;
using System.Reflection;
using Telvonex.RemoteAccess.Connection;

namespace CameraCompanion.Components.RemoteAccess
{
	/// <summary>
	///     Provides information about the software using remote access.
	/// </summary>
	internal class RemoteSoftwareInfo : ISoftwareInfo
	{
		private const string SoftwarePattern = "TELVONEX Camera Companion {0}";

		public string SoftwareName
		{
			get
			{
				var version = Assembly.GetExecutingAssembly().GetName().Version;
				var productVersion = string.Format(CultureInfo.CurrentCulture, Properties.Resources.About_ProductVersionNumber,
					version.Major, version.Minor, version.Build, version.Revision);
				return string.Format(CultureInfo.InvariantCulture, SoftwarePattern, productVersion);
			}
		}
	}
}
