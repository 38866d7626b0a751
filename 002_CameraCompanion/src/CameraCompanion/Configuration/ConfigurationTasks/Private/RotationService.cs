/*
 * Turns a camera's image one step left or right through the rotations the camera reports as
 * supported. A single read fetches the current rotation, the supported list and the auto-rotation
 * values, and the new rotation is chosen from that snapshot before anything is written. When
 * auto-rotation is enabled, the auto value is first written into the manual rotation parameter and
 * then overwritten by the new rotation. Removed-camera, protocol, credential and contact failures
 * become a ConfigurationStatus, and the builder turns that status and the unchanged input
 * configuration into the result. All per-camera parameter names embed the camera's video source
 * index.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class RotationService : IRotationService
    {
        /// <summary>
        /// Unlike the other three names this one has no index placeholder, and its value is read as
        /// a comma-separated list of integers.
        /// </summary>
        private const string SupportedRotationsParameter = "Properties.Image.Rotation";
        private const string RotationParameter = "Image.I{0}.Appearance.Rotation";
        private const string AutoRotationEnabledParameter = "Image.I{0}.Appearance.AutoRotationEnabled";
        private const string AutoRotationParameter = "ImageSource.I{0}.AutoRotation";
        /// <summary>
        /// Compared with a case-sensitive Equals, so only the exact lowercase value counts as
        /// enabled.
        /// </summary>
        private const string PositiveResponse = "yes";
        private readonly IDeviceParamClient paramClient;
        private readonly ICameraConfigurationBuilder cameraConfigurationBuilder;

        public RotationService(IDeviceParamClient paramClient, ICameraConfigurationBuilder cameraConfigurationBuilder)
        {
            Parameter.RequiresNotNull(paramClient);
            Parameter.RequiresNotNull(cameraConfigurationBuilder);

            this.paramClient = paramClient;
            this.cameraConfigurationBuilder = cameraConfigurationBuilder;
        }

        public async Task<CameraConfiguration> RotateAsync(Camera camera, CameraConfiguration cameraConfiguration, RotateDirection direction)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(cameraConfiguration);

            Log.Info("Begin rotate right on camera: {0}", camera.SerialNumber);
            ConfigurationStatus status;
            
            try
            {
                var parameterValues = await GetRotationParamsAsync(camera);
                // Selection runs before any write, so a blank or unparseable response throws here
                // and leaves the camera untouched.
                var rotation = SelectNewRotation(camera, parameterValues, direction);
                // Both this write and the next one set the same rotation parameter, in that order,
                // so the value from SetRotationAsync is the one that remains.
                await SyncRotationAsync(camera, parameterValues);
                await SetRotationAsync(camera, rotation);
                status = ConfigurationStatus.Ok;
            }
            catch (CameraRemovedException)
            {
                Log.Warn("{0} has been removed", camera.SerialNumber);
                status = ConfigurationStatus.Error;
            }
            catch (VapixProtocolException)
            {
                Log.Warn("Protocol error on: {0}", camera.SerialNumber);
                status = ConfigurationStatus.Error;
            }
            catch (InvalidCredentialsException)
            {
                Log.Warn("Wrong username or password on: {0}", camera.SerialNumber);
                status = ConfigurationStatus.InvalidCredentials;
            }
            catch (NoContactException)
            {
                Log.Warn("Could not contact {0}", camera.SerialNumber);
                status = ConfigurationStatus.NoContact;
            }

            // The configuration passed in is forwarded unchanged, and only the status reflects
            // what happened.
            var cameraConfigurationInfo = new ConfigurationInfo(cameraConfiguration, status);
            return cameraConfigurationBuilder.BuildCameraConfiguration(cameraConfigurationInfo);
        }

        private async Task SyncRotationAsync(Camera camera, NameValueCollection parameterValues)
        {
            if (IsAutoRotationEnabled(camera, parameterValues))
            {
                var autoRotation = ParseToInt(parameterValues[GetAutoRotationParameter(camera)]);
                await SetRotationAsync(camera, autoRotation);
            }
        }

        /// <summary>
        /// Both the supported list and the manual rotation value must be non-blank even when
        /// auto-rotation is on, where the starting point is the auto value instead. With supported
        /// "0,90,180,270", current 90 and Right, the result is 180.
        /// </summary>
        private static int SelectNewRotation(Camera camera, NameValueCollection parameterValues, RotateDirection direction)
        {
            Parameter.RequiresNotNull(parameterValues);

            if (string.IsNullOrWhiteSpace(parameterValues[SupportedRotationsParameter])
                || string.IsNullOrWhiteSpace(parameterValues[GetRotationParameter(camera)]))
            {
                Log.Warn("Invalid rotation response");
                throw new VapixProtocolException("Could not get rotation parameters.");
            }

            // The Select is lazy, so a bad entry throws its VapixProtocolException only when
            // GetNewRotation enumerates the list. Because that method enumerates it more than
            // once, the entries are parsed again on each enumeration.
            var supportedRotations = parameterValues[SupportedRotationsParameter].Split(',').Select(ParseToInt);

            if (IsAutoRotationEnabled(camera, parameterValues))
            {
                return GetNewRotation(ParseToInt(parameterValues[GetAutoRotationParameter(camera)]), supportedRotations, direction);
            }

            return GetNewRotation(ParseToInt(parameterValues[GetRotationParameter(camera)]), supportedRotations, direction);
        }

        /// <summary>
        /// Turning a parse failure into VapixProtocolException lets RotateAsync report it as an
        /// Error status instead of letting a format exception escape.
        /// </summary>
        private static int ParseToInt(string intString)
        {
            int value;
            if (!int.TryParse(intString, out value))
            {
                throw new VapixProtocolException(string.Format(CultureInfo.InvariantCulture, "The specified string ({0}) could not be formatted as an int", intString));
            }
            return value;
        }

        /// <summary>
        /// The list order defines the direction, and the first and last entries wrap around. With
        /// [0,90,180,270], Right from 270 gives 0, Left from 0 gives 270, and Left from 180 finds
        /// index 2 and returns element 1, which is 90.
        /// </summary>
        private static int GetNewRotation(int currentRotation, IEnumerable<int> supportedRotations, RotateDirection direction)
        {
            Parameter.RequiresNotNull(supportedRotations);
            if (direction == RotateDirection.Right)
            {
                if (currentRotation == supportedRotations.Last())
                {
                    return supportedRotations.First();
                }

                var currentRotationIndex = supportedRotations.IndexOf(rotation => rotation == currentRotation);
                return supportedRotations.ElementAt(++currentRotationIndex);
            }

            if (currentRotation == supportedRotations.First())
            {
                return supportedRotations.Last();
            }

            var index = supportedRotations.IndexOf(rotation => rotation == currentRotation);
            return supportedRotations.ElementAt(--index);
        }

        /// <summary>
        /// Support is decided only by the auto rotation parameter being present in the response.
        /// Its value does not matter.
        /// </summary>
        private static bool HasAutoRotationSupport(Camera camera, NameValueCollection parameterValues)
        {
            if (parameterValues[GetAutoRotationParameter(camera)] != null)
            {
                Log.Info("{0} has auto rotation support", camera.SerialNumber);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Auto-rotation counts as enabled only when the auto rotation parameter exists and the
        /// enabled flag is exactly "yes". A missing flag counts as disabled.
        /// </summary>
        private static bool IsAutoRotationEnabled(Camera camera, NameValueCollection parameterValues)
        {
            if (!HasAutoRotationSupport(camera, parameterValues))
            {
                return false;
            }

            var isAutoRotationEnabled = parameterValues[GetAutoRotationEnabledParameter(camera)];
            if (isAutoRotationEnabled != null && isAutoRotationEnabled.Equals(PositiveResponse))
            {
                Log.Info("{0} has auto rotation enabled", camera.SerialNumber);
                return true;
            }

            return false;
        }

        private static string GetRotationParameter(Camera camera)
        {
            // With video source index 0 this yields "Image.I0.Appearance.Rotation".
            return string.Format(CultureInfo.InvariantCulture, RotationParameter, camera.VideoSourceIndex);
        }
        private static string GetAutoRotationEnabledParameter(Camera camera)
        {
            return string.Format(CultureInfo.InvariantCulture, AutoRotationEnabledParameter, camera.VideoSourceIndex);
        }
        private static string GetAutoRotationParameter(Camera camera)
        {
            return string.Format(CultureInfo.InvariantCulture, AutoRotationParameter, camera.VideoSourceIndex);
        }
        
        /// <summary>
        /// Writes only the manual rotation parameter, formatted with the invariant culture so the
        /// camera always receives plain digits.
        /// </summary>
        private Task SetRotationAsync(Camera camera, int rotation)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Set new rotation: {0}", rotation);
            var parameterValues = new NameValueCollection
            {
                {GetRotationParameter(camera), rotation.ToString(CultureInfo.InvariantCulture)}
            };

            return paramClient.SetParametersAsync(camera.ToVapixDevice(), parameterValues);
        }

        private async Task<NameValueCollection> GetRotationParamsAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            // All four names go in one request. A name missing from the reply reads back as null
            // from the NameValueCollection indexer, which the support and validity checks rely on.
            var parameters = new List<string>
            {
                GetRotationParameter(camera),
                SupportedRotationsParameter,
                GetAutoRotationEnabledParameter(camera),
                GetAutoRotationParameter(camera)
            };
            var parameterValues = await paramClient.GetParametersAsync(camera.ToVapixDevice(), parameters);
            return parameterValues;
        }

    }
}
