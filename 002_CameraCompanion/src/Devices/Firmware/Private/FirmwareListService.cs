/*
 * Works out which products among the given cameras have firmware newer than what the cameras run.
 * With token credentials it fetches the product list once for the distinct model names. It then
 * compares each camera's parsed firmware version with the highest version listed for its model.
 * Without credentials, or when the web call throws a TelvonexWebException, it logs and returns an
 * empty sequence.
 */
using Telvonex.Core.Logging;
using Telvonex.Web;
using Telvonex.Web.Firmware;
using CameraCompanion.SetupWizard;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareListService : IFirmwareListService
    {
        private readonly IFirmwareService firmwareService;
        private readonly SignIn.OAuth.ITokenCredentialsService tokenCredentialsService;

        public FirmwareListService(SignIn.OAuth.ITokenCredentialsService tokenCredentialsService, IFirmwareService firmwareService)
        {
            this.firmwareService = firmwareService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<IEnumerable<Product>> GetUpdateableProductsAsync(IList<WizardCamera> camerasForUpdate, CancellationToken ct)
        {
            if (tokenCredentialsService.HasCredentials)
            {
                try
                {
                    // Distinct, so each model is requested once even when several cameras share
                    // it.
                    var products = await firmwareService.GetProductsAsync(tokenCredentialsService.GetCredentials(), camerasForUpdate.Select(c => c.ModelName).Distinct(), ct);

                    var updateableProducts = new List<Product>();
                    foreach (var camera in camerasForUpdate)
                    {
                        var currentVersion = GetCameraFirmwareVersion(camera);
                        // Matched by exact name; a model missing from the reply gives null, and
                        // that camera is skipped.
                        var product = products.FirstOrDefault(p => p.Name == camera.ModelName);
                        var latestFirmwareVersion = GetLatestFirmwareVersion(product);
                        if (currentVersion != null && latestFirmwareVersion != null)
                        {
                            if (currentVersion < latestFirmwareVersion.Version)
                            {
                                // A product is added once per outdated camera, so two outdated
                                // cameras of one model add it twice.
                                updateableProducts.Add(product);
                            }
                        }
                    }

                    return updateableProducts;
                }
                catch (TelvonexWebException ex)
                {
                    Log.Warn("Error when retrieving product firmware list. {0}", ex);
                }

            }

            Log.Info("Could not get product firmware list. No token credentials.");
            return Enumerable.Empty<Product>();
        }

        private static FirmwareInfo GetLatestFirmwareVersion(Product product)
        {
            if (product != null && product.FirmwareList.Any())
            {
                // Sorting by version in descending order puts the highest first, so First returns
                // the newest firmware.
                return product.FirmwareList.OrderByDescending(f => f.Version).First();
            }

            return null;
        }

        private static FirmwareVersion GetCameraFirmwareVersion(WizardCamera camera)
        {
            Log.Info("Get firmware for device: {0}:{1}", camera.Address, camera.Port);
            // System.Version.TryParse gates the value: "9.80.1" passes, while "9.80.1_beta" fails,
            // so that camera gets null and is skipped.
            if (System.Version.TryParse(camera.FirmwareVersion, out var version))
            {
                return new FirmwareVersion(camera.FirmwareVersion);
            }

            Log.Info("Could not parse firmware version: {0} for device: {1}:{2}.", camera.FirmwareVersion, camera.Address, camera.Port);
            return null;
        }
    }
}
