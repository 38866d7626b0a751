/*
 * Reads a fixed set of VAPIX parameters from a camera in one request and turns the reply into a
 * CameraInfo. GetCameraInfoAsync builds a VapixDevice from the address, port and credentials, asks
 * the parameter client for every name in ParameterList, and passes the reply to
 * ParseSuccessfulResponse. Parsing returns null and logs which value failed when the serial
 * number, product name, firmware version or source count can't be read. Otherwise it derives
 * capability flags and per-view-area names and enabled states, with the parser deciding
 * multiple-view handling and the source count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.Parameters;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using Telvonex.Vapix.Parameters.Properties;
using SystemParameters = Telvonex.Vapix.Parameters.Properties.System;
using PropertiesImage = Telvonex.Vapix.Parameters.Properties.Image;
using ParametersImage = Telvonex.Vapix.Parameters.Image;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class ParameterService : IParameterService
    {
        // Parameter list for VAPIX
        private static readonly ReadOnlyCollection<string> ParameterList = new ReadOnlyCollection<string>(new List<string>
        {
            SystemParameters.SerialNumber,
            ImageSource.NbrOfSources,
            PropertiesImage.NbrOfViews,
            Firmware.Version,
            Brand.ProdShortName,
            PIRSensor.Sensitivity,
            LocalStorage.LocalStorage,
            PropertiesImage.I(0).Resolution,
            ImageSource.I(0).CameraTiltOrientation,
            ViewAreaEnabled,
            ViewAreaNamesParameter
        });

        /// <summary>
        /// Exact, case-sensitive value that marks a boolean parameter as on; "Yes" or "true" read
        /// as false.
        /// </summary>
        private const string Yes = "yes";
        /// <summary>
        /// The * patterns request Enabled and Name for every image index; as compile-time constants
        /// they are already set when the static ParameterList above is built, despite the
        /// declaration order.
        /// </summary>
        private const string ViewAreaEnabled = "Image.*.Enabled";
        private const string ViewAreaNamesParameter = "Image.*.Name";
        private readonly IDeviceParamClient paramClient;
        private readonly IVapixParametersParser parametersParser;

        public ParameterService(IDeviceParamClient paramClient, IVapixParametersParser parametersParser)
        {
            Parameter.RequiresNotNull(paramClient);
            this.paramClient = paramClient;
            this.parametersParser = parametersParser;
        }

        public async Task<CameraInfo> GetCameraInfoAsync(string address, int port, NetworkCredential credentials, CancellationToken ct)
        {
            var device = new VapixDevice(address, port, credentials);
            // Exceptions from the request are not caught here, so they reach the caller; an empty
            // or incomplete reply instead ends in a null result from parsing.
            NameValueCollection response = await paramClient.GetParametersAsync(device, ParameterList, ct);
            return ParseSuccessfulResponse(response, address, port);
        }

        /// <summary>
        /// Parses the response and returns a CameraInfo object
        /// </summary>
        private CameraInfo ParseSuccessfulResponse(NameValueCollection response, string address, int port)
        {
            // Get serial number
            var serialNumber = response[SystemParameters.SerialNumber];
            // The NameValueCollection indexer gives null for a missing key, so IsNullOrWhiteSpace
            // covers absent, empty and blank serials alike; an empty reply fails here first.
            if (response.Count == 0 || string.IsNullOrWhiteSpace(serialNumber))
            {
                Log.Error("Could not read parameter: {0} from device {1}:{2}", SystemParameters.SerialNumber, address, port);
                return null;
            }

            // Get Product name
            string productName = response[Brand.ProdShortName];
            if (string.IsNullOrWhiteSpace(productName))
            {
                Log.Error("Could not read parameter: {0} from device {1}:{2}", Brand.ProdShortName, address, port);
                return null;
            }

            // Get device firmware
            string firmwareVersion = response[Firmware.Version];
            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                Log.Error("Could not read parameter: {0} from device {1}:{2}", Firmware.Version, address, port);
                return null;
            }

            // Determine whether the device is a multiple view device
            var isMultipleViewDevice = parametersParser.IsMultipleViewDevice(response);

            // Determine the sources
            var sources = parametersParser.GetSourceCount(response, isMultipleViewDevice);
            if (sources == null)
            {
                Log.Error("Error determining source count from device: {0}:{1}", address, port);
                return null;
            }

            // Determine whether device is a PTZ
            bool isPtzCapable = int.TryParse(response[PIRSensor.Sensitivity], out _);

            // Determine whether the device has local storage
            var hasLocalStorage = response[LocalStorage.LocalStorage] == Yes;

            // Read name and active state for sources/viewAreas
            // Currently assumes "Image.I0" is enabled
            var viewAreaNames = new List<string>();
            var viewAreaEnabled = new List<bool>();
            viewAreaNames.Add(response[ParametersImage.I(0).Name]);
            viewAreaEnabled.Add(true);
            // Starts at 1 because index 0 was added above; with 3 sources the names are read for
            // I(0), I(1) and I(2) and the flags are [true, I1 == yes, I2 == yes]. With 0 sources
            // both lists still hold the single I(0) entry.
            for (var i = 1; i < sources.GetValueOrDefault(); i++)
            {
                viewAreaNames.Add(response[ParametersImage.I(i).Name]);
                viewAreaEnabled.Add(response[ParametersImage.I(i).Enabled] == Yes);
            }

            // sources.Value cannot throw because null was rejected above; the serial is
            // upper-cased invariantly, so "ab12" is stored as "AB12".
            return new CameraInfo(
                address: address,
                port: port,
                serialNumber: serialNumber.ToUpperInvariant(),
                videoSourceCount: sources.Value,
                firmwareVersion: firmwareVersion,
                modelName: productName,
                hasPirSupport: isPtzCapable,
                hasLocalStorage: hasLocalStorage,
                isMultipleViewDevice: isMultipleViewDevice,
                viewAreaNames: viewAreaNames,
                viewAreaEnabledParameters: viewAreaEnabled,
                isAddedFromOtherSite: false);
        }
    }
}
