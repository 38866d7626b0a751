/*
 * Reads camera parameters from a name/value collection to decide whether a device shows several
 * views and how many video sources to report. A shared firmware check runs inside
 * IsMultipleViewDevice and in the view-count parse. It treats a device as single-view when its
 * firmware version parses, is below FirmwareVersion.MinimumViewAreasVersion, and source 0 has a
 * blank tilt orientation. GetSourceCount takes a multiple-view flag and uses the view count when
 * the flag is set, otherwise the image source count. Unparsable values are logged and fall back to
 * one view or to null.
 */
using System;
using System.Collections.Specialized;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Parameters.Private
{
	using Parameters = Telvonex.Vapix.Parameters;

	internal class VapixParametersParser : IVapixParametersParser
	{
		#region Parameter values

		/// <summary>
		/// The comparison with this value is exact and case-sensitive, so "Yes" would not count as
		/// enabled.
		/// </summary>
		private const string Yes = "yes";

		#endregion

		public bool IsMultipleViewDevice(NameValueCollection parameters)
		{
			Parameter.RequiresNotNull(parameters);

			// Old firmware without a tilt orientation is treated as single-view before any view
			// parameters are read.
			if (IsOldFirmwareAndNotFisheye(parameters))
				return false;

			var numberOfActiveViews = GetNumberOfActiveViews(parameters);

			// Example: NbrOfViews 4 with views 1 and 3 set to "yes" gives 3 active views, so the
			// result is true.
			return numberOfActiveViews != null && numberOfActiveViews > 1;
		}

		public int? GetSourceCount(NameValueCollection parameters, bool isMultipleViewDevice)
		{
			Parameter.RequiresNotNull(parameters);

			if (!isMultipleViewDevice)
				return GetVideoSourceCount(parameters);

			// This count is never null, and it is 1 when the view count fails to parse.
			return ParseNbrOfViews(parameters);
		}

		private static int? GetNumberOfActiveViews(NameValueCollection parameters)
		{
			int nbrOfViews = ParseNbrOfViews(parameters);

			// View 0 is always counted. The loop only checks views 1 to nbrOfViews-1, so a view
			// count of 0 or 1 yields 1.
			int count = 1;
			for (int i = 1; i < nbrOfViews; ++i)
			{
				var enabled = parameters[Parameters.Image.I(i).Enabled];
				if (enabled == Yes)
					++count;
			}

			return count;
		}

		private static int ParseNbrOfViews(NameValueCollection parameters)
		{
			if (IsOldFirmwareAndNotFisheye(parameters))
				return 1;

			int nbrOfViews;
			if (!int.TryParse(parameters[Parameters.Properties.Image.NbrOfViews], out nbrOfViews))
			{
				Log.Error("Could not parse parameter: {0}", Parameters.Properties.Image.NbrOfViews);
				// Falls back to one view instead of failing, so a missing NbrOfViews reads as
				// single-view.
				return 1;
			}
			return nbrOfViews;
		}

		private static int? GetVideoSourceCount(NameValueCollection parameters)
		{
			Parameter.RequiresNotNull(parameters);

			int nbrOfSources;
			if (!int.TryParse(parameters[Parameters.ImageSource.NbrOfSources], out nbrOfSources))
			{
				Log.Error("Could not parse parameter: {0}", Parameters.ImageSource.NbrOfSources);
				return null;
			}
			// Zero or negative counts are rejected in the same way as unparsable ones.
			if (nbrOfSources <= 0)
			{
				Log.Error("Invalid video source count: {0}", Parameters.ImageSource.NbrOfSources);
				return null;
			}
			return nbrOfSources;
		}

		private static bool IsOldFirmwareAndNotFisheye(NameValueCollection parameters)
		{
			Version version;
			// A missing or unparsable version skips the check, so such devices are not treated as
			// old firmware.
			if (Version.TryParse(parameters[Parameters.Properties.Firmware.Version], out version))
			{
				var cameraTiltOrientation = parameters[Parameters.ImageSource.I(0).CameraTiltOrientation];
				// Both conditions must hold: newer firmware, or any non-blank tilt orientation on
				// source 0, keeps view parsing enabled.
				if (version < FirmwareVersion.MinimumViewAreasVersion
					&& string.IsNullOrWhiteSpace(cameraTiltOrientation))
				{
					return true;
				}
			}

			return false;
		}
	}
}
