namespace CameraCompanion.Media.StreamProfiles
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Parameters;
    using CameraCompanion.Media.StreamProfiles.Private;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Sites.Access;
    using Password = CameraCompanion.Sites.Access.Password;

    using Telvonex.Vapix.Parameters;

    /// <summary>
    /// Reads, creates, updates and removes stream profiles on VAPIX devices through parameter
    /// requests. Each public read fetches the full stream profile parameter list once and parses
    /// all requested names from it.
    /// </summary>
    public class StreamProfileService : IStreamProfileService
    {
        /// <summary>
        /// Stream profile parameters are keyed "StreamProfile.&lt;id&gt;.&lt;field&gt;", for
        /// example "StreamProfile.3.Name".
        /// </summary>
        private const string StreamProfileGroup = "StreamProfile";

        private const string ProfileToRemove = "Bandwidth-Panorama";
        private const string Dot = ".";

        private readonly IDeviceParamClient paramClient;

        private readonly IStreamProfileRequestBuilder streamProfileRequestBuilder;

        private readonly IDesiredResolutionService desiredResolutionService;

        private readonly IResolutionsService resolutionsService;

        private readonly IStreamProfileSettingsService streamProfileSettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamProfileService"/> class.
        /// </summary>
        /// <param name="paramClient">
        /// The parameter client.
        /// </param>
        /// <param name="streamProfileRequestBuilder">
        /// The stream profile request builder.
        /// </param>
        /// <param name="desiredResolutionService">
        /// The desired resolution service.
        /// </param>
        /// <param name="resolutionsService">
        /// The resolutions service.
        /// </param>
        /// <param name="streamProfileSettingsService">
        /// The stream profile settings service.
        /// </param>
        public StreamProfileService(
            IDeviceParamClient paramClient, 
            IStreamProfileRequestBuilder streamProfileRequestBuilder, 
            IDesiredResolutionService desiredResolutionService, 
            IResolutionsService resolutionsService, 
            IStreamProfileSettingsService streamProfileSettingsService)
        {
            this.paramClient = paramClient;
            this.streamProfileRequestBuilder = streamProfileRequestBuilder;
            this.desiredResolutionService = desiredResolutionService;
            this.resolutionsService = resolutionsService;
            this.streamProfileSettingsService = streamProfileSettingsService;
        }

        /// <summary>
        /// Tries to get a stream profile from the camera
        /// </summary>
        /// <param name="camera">
        /// The camera that should be checked
        /// </param>
        /// <param name="streamProfileName">
        /// <para>
        ///     Name of the stream profile
        /// </para>
        /// </param>
        /// <param name="ct">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// <para>
        ///     The <see cref="StreamProfile"/>.
        /// </para>
        /// <para>
        ///     <code>null</code> if the stream profile doesn't exist.
        /// </para>
        /// </returns>
        public async Task<StreamProfile> TryGetStreamProfileAsync(VapixCamera camera, string streamProfileName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(streamProfileName);

            // One parameter fetch serves the lookup; a missing profile yields null through
            // FirstOrDefault.
            var profiles = await this.GetStreamProfilesAsync(camera, new[] { streamProfileName }, ct);
            return profiles.FirstOrDefault();
        }

        /// <summary>
        /// Retrieves a list of stream profiles from the specified camera that match the specified stream profile names
        /// </summary>
        /// <param name="camera">
        /// The camera to query.
        /// </param>
        /// <param name="streamProfileNames">
        /// The stream profile names.
        /// </param>
        /// <param name="ct">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The list of <see cref="StreamProfile"/>.
        /// </returns>
        /// <exception cref="VapixRequestException">
        /// Thrown if the VAPIX request failed.
        /// </exception>
        /// <exception cref="VapixProtocolException">
        /// Thrown if the protocol was not correct.
        /// </exception>
        /// <exception cref="VapixParsingException">
        /// Thrown if the response failed to parse.
        /// </exception>
        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(VapixDevice camera, IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(streamProfileNames);
            // An empty name list is rejected before any request is sent.
            Parameter.Requires(streamProfileNames.Any());

            try
            {
                var response = await this.GetStreamProfileParametersAsync(camera, ct);
                // Names that are not found are left out, so the result can be shorter than the
                // input; order follows the input names. ToList forces the parsing to happen here,
                // inside the try, rather than when the caller enumerates.
                return streamProfileNames.Select(streamProfileName => ParseStreamProfile(streamProfileName, response)).Where(profile => profile != null).ToList();
            }
            catch (VapixException ex)
            {
                // The failure is logged with the device endpoint and rethrown unchanged, so
                // callers still see the original VapixException type.
                Log.Warn("Failed to get stream profiles from {0}:{1},\n{2}", camera.Address, camera.Port, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the stream profiles containing names asynchronous.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="streamProfileNames">The stream profile names.</param>
        /// <param name="ct">The ct.</param>
        /// <returns>List of stream profiles containing the specified stream profile names</returns>
        /// <exception cref="System.ArgumentNullException">
        /// If the camera or stream profile names is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">If the streamProfileNames is empty</exception>
        /// <exception cref="Telvonex.Vapix.VapixException">
        /// Exception if it failed to resolve a stream profile
        /// </exception>
        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(VapixDevice camera, IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(streamProfileNames);
            Parameter.Requires(streamProfileNames.Any());
            var streamProfiles = new List<StreamProfile>();
            try
            {
                var response = await this.GetStreamProfileParametersAsync(camera, ct);
                foreach (var name in streamProfileNames)
                {
                    // Results are appended per name with no de-duplication, so a profile whose
                    // name contains two of the requested names appears twice.
                    streamProfiles.AddRange(ParseStreamProfilesContainingName(name, response));
                }
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get stream profiles from {0}:{1},\n{2}", camera.Address, camera.Port, ex);
                throw;
            }

            return streamProfiles;
        }

        /// <summary>
        /// Creates the default stream profiles asynchronous.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>
        /// An asynchronous result.
        /// </returns>
        public Task CreateDefaultStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            return this.CreateDefaultStreamProfilesAsync(new[] { camera }, ct);
        }

        /// <summary>
        /// Creates the default stream profiles asynchronous.
        /// </summary>
        /// <param name="camerasSameSerial">The cameras with the same serial.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>
        /// An asynchronous result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// If the cameras or the camera is null
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// If the list is empty.
        /// </exception>
        /// <exception cref="Telvonex.Vapix.VapixException">
        /// If the camera didn't have enough stream profile slots
        /// </exception>
        public async Task CreateDefaultStreamProfilesAsync(IEnumerable<VapixCamera> camerasSameSerial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());

            // All cameras share a serial, so the first camera stands for the physical device:
            // parameters are read once from it and every missing profile is created on it in one
            // batch.
            var device = camerasSameSerial.First();
            Log.Info("Creating default stream profiles for device {0}:{1}", device.Address, device.Port);
            var parameters = await this.GetStreamProfileParametersAsync(device, ct);
            var profilesToCreate = new List<StreamProfile>();
            foreach (var camera in camerasSameSerial)
            {
                // Default profile names are resolved per camera, so each view can add its own high
                // and low profiles to the shared list. The shared parameters are read before any
                // creation, so profiles added in this call are not seen as existing.
                IList<StreamProfile> missingProfiles = await this.GetMissingStreamProfilesAsync(camera, parameters, ct);
                profilesToCreate.AddRange(missingProfiles);
            }

            await this.CreateStreamProfilesAsync(device, profilesToCreate, ct);
        }

        /// <summary>
        /// Gets the high and low stream profiles asynchronous.
        /// </summary>
        /// <param name="camera">
        /// The camera.
        /// </param>
        /// <param name="ct">
        /// The ct.
        /// </param>
        /// <returns>
        /// The list of high and low stream profiles.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the camera is null.
        /// </exception>
        public async Task<IEnumerable<StreamProfile>> GetHighAndLowStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Retrieving high and low stream profiles from the camera.");

            var profiles =
                new[]
                    {
                        this.streamProfileSettingsService.GetDefaultHighProfileName(camera),
                        this.streamProfileSettingsService.GetDefaultLowProfileName(camera)
                    };
            // Both names are resolved from a single parameter fetch. The result holds zero to two
            // profiles, high before low when both exist.
            return await this.GetStreamProfilesAsync(camera, profiles, ct);
        }

        /// <summary>
        /// Gets the default high stream profile asynchronous.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>
        /// The default high <see cref="StreamProfile"/>.
        /// </returns>
        public async Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera, CancellationToken ct)
        {
            var parameters = await this.GetStreamProfileParametersAsync(camera, ct);
            return await this.GetDefaultHighStreamProfileAsync(camera, parameters, ct);
        }

        /// <summary>
        /// Gets the default low stream profile asynchronous.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>
        /// The default low <see cref="StreamProfile"/>.
        /// </returns>
        public async Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera, CancellationToken ct)
        {
            var parameters = await this.GetStreamProfileParametersAsync(camera, ct);
            return await this.GetDefaultLowStreamProfileAsync(camera, parameters, ct);
        }

        /// <summary>
        /// Updates a stream profile at the camera
        /// </summary>
        /// <param name="camera">
        /// The camera that contains the stream profile
        /// </param>
        /// <param name="profile">
        /// The stream profile with updated settings.
        /// </param>
        /// <param name="ct">
        /// The ct.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="VapixRequestException">
        /// Thrown if the VAPIX request failed.
        /// </exception>
        /// <exception cref="VapixProtocolException">
        /// Thrown if the protocol was not correct.
        /// </exception>
        /// <exception cref="VapixParsingException">
        /// Thrown if the response failed to parse.
        /// </exception>
        public async Task UpdateStreamProfileAsync(VapixDevice camera, StreamProfile profile, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(profile);

            var request = this.streamProfileRequestBuilder.MakeUpdateStreamProfileRequest(profile);
            try
            {
                await this.paramClient.SetParametersAsync(camera, request, ct);
            }
            catch (VapixException vex)
            {
                Log.Warn(
                    "Failed to update the stream profile {0} {1} for camera: {2}:{3},\n{4}", 
                    profile.Id, 
                    profile.Name, 
                    camera.Address, 
                    camera.Port, 
                    vex.Message);
                throw;
            }
        }

        public async Task RemoveStreamProfilesAsync(VapixDevice device, IEnumerable<StreamProfile> profilesToRemove)
        {
            // Profiles are removed one at a time; the first failure stops the loop and earlier
            // removals stay in effect.
            foreach (var streamProfile in profilesToRemove)
            {
                await this.RemoveStreamProfileAsync(device, streamProfile.Id);
            }
        }

        /// <summary>
        /// Removes the stream profile asynchronous.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="profileId">The profile id.</param>
        /// <returns>An asynchronous result.</returns>
        public async Task RemoveStreamProfileAsync(VapixDevice device, string profileId)
        {
            Log.Info("Removing stream profile with id of {0} on device: {1}", profileId, device);
            // The whole "StreamProfile.<id>" group is removed. CancellationToken.None is used, so
            // a removal cannot be cancelled once started.
            await this.paramClient.RemoveParametersAsync(device, new[] { StreamProfileGroup + "." + profileId }, CancellationToken.None);
        }

        /// <summary>
        /// Creates the stream profiles asynchronous.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="streamProfilesToAdd">The stream profiles to add.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>An asynchronous result.</returns>
        /// <exception cref="Telvonex.Vapix.VapixException">Not enough free stream profile slots</exception>
        public async Task CreateStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfilesToAdd, CancellationToken ct)
        {
            // Only multiple view devices get a slot check; other devices go straight to adding.
            if (camera.IsMultipleViewDevice)
            {
                var response = await this.GetStreamProfileParametersAsync(camera, ct);
                int freeStreamProfileSlotCount = GetFreeStreamProfileSlotCount(response);
                // Exactly one slot short is handled by freeing the predefined profile's slot; two
                // or more short throws. With 1 free slot and 2 profiles to add, the predefined
                // profile is removed first; with 0 free and 2 to add, nothing is changed and the
                // call throws. With enough free slots, nothing is removed.
                if (freeStreamProfileSlotCount + 1 == streamProfilesToAdd.Count())
                {
                    await this.RemovePredefinedStreamProfileAsync(camera, response);
                }
                else if (freeStreamProfileSlotCount < streamProfilesToAdd.Count())
                {
                    Log.Warn("Not enough free stream profile slots to install device");
                    throw new VapixException("Not enough free stream profile slots", null);
                }
            }

            await this.AddStreamProfilesAsync(camera, streamProfilesToAdd, ct);
        }

        private async Task<NameValueCollection> GetStreamProfileParametersAsync(VapixDevice device, CancellationToken ct)
        {
            var queryParameters = this.streamProfileRequestBuilder.MakeListStreamProfileParametersRequest();
            return await this.paramClient.GetParametersAsync(device, queryParameters, ct);
        }

        private async Task<List<StreamProfile>> GetMissingStreamProfilesAsync(VapixCamera camera, NameValueCollection parameters, CancellationToken ct)
        {
            var profilesToCreate = new List<StreamProfile>();

            // A profile counts as missing when no key matching the profile pattern holds exactly
            // the default name. Both missing profiles are built before anything is created, so a
            // failure building the low one creates nothing.
            if (ParseStreamProfile(this.streamProfileSettingsService.GetDefaultHighProfileName(camera), parameters) == null)
            {
                profilesToCreate.Add(await this.GetDefaultHighStreamProfileAsync(camera, parameters, ct));
            }

            if (ParseStreamProfile(this.streamProfileSettingsService.GetDefaultLowProfileName(camera), parameters) == null)
            {
                profilesToCreate.Add(await this.GetDefaultLowStreamProfileAsync(camera, parameters, ct));
            }

            return profilesToCreate;
        }

        private static StreamProfile ParseStreamProfile(string streamProfileNameUsed, NameValueCollection parameters)
        {
            var profileId = GetProfileId(streamProfileNameUsed, parameters);
            if (profileId == null)
            {
                return null;
            }

            var profilePrefix = StreamProfileGroup + Dot + profileId + Dot;
            var videoParameters = GetVideoParametersForProfileId(parameters, profilePrefix);

            // Taking resolution out first keeps it out of the leftover Parameters. A missing
            // resolution becomes an empty string, not null.
            var stringResolution = GetAndRemove("resolution", videoParameters);
            var parsedResolution = VideoResolutionConverter.ParseResolution(stringResolution, AspectRatio.Unknown);

            // Arguments are evaluated left to right, so GetFrameRate and the videocodec
            // GetAndRemove have already taken fps and videocodec out of videoParameters before it
            // is passed as the remaining Parameters. Reordering these arguments would leave those
            // keys in Parameters.
            return new StreamProfile(
                /* Name          */ streamProfileNameUsed,
                /* Id            */ profileId,
                /* Description   */ parameters[profilePrefix + "Description"] ?? string.Empty,
                /* FrameRate     */ GetFrameRate(videoParameters),
                /* VideoSolution */ parsedResolution,
                /* VideoCodec    */ GetAndRemove("videocodec", videoParameters),
                /* Parameters    */ videoParameters);
        }

        private static IEnumerable<StreamProfile> ParseStreamProfilesContainingName(string streamProfileNameUsed, NameValueCollection parameters)
        {
            IEnumerable<string> profileIds = GetProfileIdsContainingName(streamProfileNameUsed, parameters);
            if (!profileIds.Any())
            {
                return Enumerable.Empty<StreamProfile>();
            }

            var parsedStreamProfiles = new List<StreamProfile>();
            foreach (var profileId in profileIds)
            {
                var profilePrefix = StreamProfileGroup + Dot + profileId + Dot;
                var videoParameters = GetVideoParametersForProfileId(parameters, profilePrefix);

                var stringResolution = GetAndRemove("resolution", videoParameters);
                var parsedResolution = VideoResolutionConverter.ParseResolution(stringResolution, AspectRatio.Unknown);

                // Unlike ParseStreamProfile, the name here is the one stored on the camera, since
                // the requested text may be only part of it.
                parsedStreamProfiles.Add(new StreamProfile(
                    /* Name          */ parameters[profilePrefix + "Name"],
                    /* Id            */ profileId,
                    /* Description   */ parameters[profilePrefix + "Description"] ?? string.Empty,
                    /* FrameRate     */ GetFrameRate(videoParameters),
                    /* VideoSolution */ parsedResolution,
                    /* VideoCodec    */ GetAndRemove("videocodec", videoParameters),
                    /* Parameters    */ videoParameters));
            }

            return parsedStreamProfiles;
        }

        private async Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera, NameValueCollection parameters, CancellationToken ct)
        {
            var defaultProfile = this.streamProfileSettingsService.GetDefaultHighStreamProfile(camera);
            var resolutions = await this.resolutionsService.GetResolutionsAsync(camera, camera.VideoSourceIndex, ct);

            var initialResolutions = resolutions;

            // The filtered list only decides whether to continue or throw. The best resolution
            // below is chosen from the full unfiltered list, not from resolutionsToBeUsed.
            var resolutionsToBeUsed = ResolutionFilter.FilterHighResolutions(resolutions).ToList();
            if (!resolutionsToBeUsed.Any())
            {
                if (initialResolutions.Any())
                {
                    // With no high resolutions available, the largest of the remaining resolutions
                    // by pixel count stands in as the high one.
                    Log.Info("No high resolutions for camera using highest low: {0}", camera.ToString());

                    // Use the highest of the low resolutions as the "high" profile if there are no high resolutions.
                    resolutionsToBeUsed.Add(
                        initialResolutions.OrderByDescending(res => res.PixelCount).First());
                }
                else
                {
                    // No resolutions at all means the high profile cannot be sized, so this fails
                    // instead of creating a profile.
                    throw new VapixProtocolException(
                        string.Format(
                            CultureInfo.InvariantCulture, 
                            "Failed to receive resolutions for camera: {0}", 
                            camera),
                        null);
                }
            }

            var aspectRatio = ParseAspectRatio(parameters, camera.VideoSourceIndex);

            var bestResolution = this.desiredResolutionService.CalculateBestResolution(
                initialResolutions, 
                defaultProfile.VideoResolution, 
                aspectRatio);
            return defaultProfile.WithResolution(bestResolution);
        }

        private async Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera, NameValueCollection parameters, CancellationToken ct)
        {
            var defaultProfile = this.streamProfileSettingsService.GetDefaultLowStreamProfile(camera);
            var resolutions = await this.resolutionsService.GetResolutionsAsync(camera, camera.VideoSourceIndex, ct);
            // Unlike the high profile, the low profile picks its resolution from the filtered
            // list, and an empty filtered list throws.
            resolutions = ResolutionFilter.FilterLowResolutions(resolutions);

            if (!resolutions.Any())
            {
                Log.Warn("Failed to receive the supported resolutions for camera: {0}:{1}", camera.Address, camera.Port);
                throw new VapixProtocolException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Failed to receive resolutions for camera: {0}:{1}",
                        camera.Address,
                        camera.Port),
                    null);
            }

            var aspectRatio = ParseAspectRatio(parameters, camera.VideoSourceIndex);
            var bestResolution = this.desiredResolutionService.CalculateBestResolution(resolutions, defaultProfile.VideoResolution, aspectRatio);
            return defaultProfile.WithResolution(bestResolution);
        }

        private static AspectRatio ParseAspectRatio(NameValueCollection response, int videoSourceIndex)
        {
            var aspectRatio = AspectRatio.Unknown;

            // Same resolution as image source, to make sure we get the right aspect ratio of this video source
            if (videoSourceIndex > 0)
            {
                aspectRatio =
                    AspectRatioCalculator.ParseResolutionToAspectRatio(
                        response[Image.I(videoSourceIndex).Appearance.Resolution]);
            }

            if (aspectRatio == AspectRatio.Unknown)
            {
                aspectRatio = AspectRatioCalculator.ParseAspectRatio(response[ImageSource.I(0).Sensor.AspectRatio]);
            }

            return aspectRatio;
        }

        private static int GetFreeStreamProfileSlotCount(NameValueCollection parameters)
        {
            // No MaxGroups value means 0 free slots. For a multiple view device this allows a
            // single profile through the predefined-profile removal and throws for two or more.
            var maxGroups = parameters.GetValues(Telvonex.Vapix.Parameters.StreamProfile.MaxGroups);
            if (maxGroups == null)
            {
                return 0;
            }

            // Each key matching the same pattern used to find profile ids counts as one used slot.
            // With MaxGroups 20 and 18 matching keys, 2 slots are free. int.Parse throws
            // FormatException on a non-integer MaxGroups.
            var committedProfileSlots = parameters.AllKeys.Count(key => VapixResponseRegex.ListStreamProfilesResponseExp.IsMatch(key));
            var maxGroupsCount = int.Parse(maxGroups.First(), CultureInfo.InvariantCulture);
            return maxGroupsCount - committedProfileSlots;
        }

        private async Task AddStreamProfilesAsync(VapixDevice device, IEnumerable<StreamProfile> streamProfilesToAdd, CancellationToken ct)
        {
            // Profiles are added one request at a time; a failure stops the loop and leaves the
            // earlier profiles on the device.
            foreach (var streamProfile in streamProfilesToAdd)
            {
                Log.Info("Adding stream profile {0} to device {1}:{2}", streamProfile.Name, device.Address, device.Port);

                var requestParameters = this.streamProfileRequestBuilder.MakeAddStreamProfileRequest(streamProfile);

                // The group name is passed both as written and lower-cased ("streamprofile").
                await this.paramClient.AddParametersAsync(device, StreamProfileGroup, StreamProfileGroup.ToLowerInvariant(), requestParameters, ct);
            }
        }

        private static string GetProfileId(string profileName, NameValueCollection parameters)
        {
            foreach (string key in parameters)
            {
                // The match is exact, case-sensitive string equality, and the first matching key
                // in collection order wins. A value equal to the name under a key that does not
                // fit the profile pattern is skipped.
                if (parameters[key] == profileName)
                {
                    Match match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        return match.Result("${id}");
                    }
                }
            }

            return null;
        }

        private static IEnumerable<string> GetProfileIdsContainingName(string profileName, NameValueCollection parameters)
        {
            var profileIds = new List<string>();
            foreach (string key in parameters)
            {
                // This is a case-sensitive substring match, so "High" matches a profile named
                // "High-Quality" as well.
                if (parameters[key].Contains(profileName))
                {
                    Match match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        profileIds.Add(match.Result("${id}"));
                    }
                }
            }

            return profileIds;
        }

        private static NameValueCollection GetVideoParametersForProfileId(NameValueCollection parameters, string profileIdGroup)
        {
            var videoParameters = new NameValueCollection();
            // The profile's Parameters value is a query-string-like list.
            // "resolution=1920x1080&fps=30&videocodec=h264" gives three entries. Items without
            // exactly one "=", such as "flag" or "a=b=c", are dropped. A missing Parameters value
            // gives an empty collection. A repeated key keeps both values, which
            // NameValueCollection returns comma-joined.
            var scannedVideoParams = (parameters[profileIdGroup + "Parameters"] ?? string.Empty).Split('&');
            foreach (var param in scannedVideoParams)
            {
                var keyvalue = param.Split('=');
                if (keyvalue.Count() == 2)
                {
                    videoParameters.Add(keyvalue[0], keyvalue[1]);
                }
            }

            return videoParameters;
        }

        private static int GetFrameRate(NameValueCollection videoParameters)
        {
            int frameRate;

            var stringFramerate = GetAndRemove("fps", videoParameters);
            // A missing or non-numeric fps yields 0, because TryParse sets the out value to 0 on
            // failure; this is logged, not thrown.
            if (!int.TryParse(stringFramerate, out frameRate))
            {
                Log.Warn("Failed to parse the frame rate {0}.", stringFramerate);
            }

            return frameRate;
        }

        private static string GetAndRemove(string key, NameValueCollection collection)
        {
            // A missing key returns an empty string rather than null, and removing the key keeps
            // it out of the leftover Parameters.
            var name = string.Empty;
            if (collection[key] != null)
            {
                name = collection[key];
                collection.Remove(key);
            }

            return name;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed.")]
        private async Task RemovePredefinedStreamProfileAsync(VapixDevice device, NameValueCollection response)
        {
            // Removal failures are logged here and never rethrown, so CreateStreamProfilesAsync
            // goes on to add profiles whether or not the slot was actually freed.
            var profileId = FindProfileIdsToRemove(response);
            if (profileId == null)
            {
                Log.Info("No predefined stream profile to remove on camera: {0}:{1}", device.Address, device.Port);
                return;
            }

            try
            {
                await this.RemoveStreamProfileAsync(device, profileId);
            }
            catch (InvalidCredentialsException cex)
            {
                Log.Info("Not allowed to remove predefined stream profiles on camera: {0}:{1}, {2}", device.Address, device.Port, cex);

                // Try again as the default user with the same password.
                try
                {
                    var defaultPasswordDevice = new VapixDevice(device.Address, device.Port, new NetworkCredential(Password.DefaultCredentials.TelvonexUserName, device.Credentials.Password));
                    await this.RemoveStreamProfileAsync(defaultPasswordDevice, profileId);
                }
                catch (VapixException ex)
                {
                    Log.Info("Failed to remove predefined stream profile - maybe already removed: {0}:{1}, {2}", device.Address, device.Port, ex);
                }
            }
            catch (VapixException vex)
            {
                Log.Info("Failed to remove predefined stream profile - maybe already removed: {0}:{1}, {2}", device.Address, device.Port, vex);
            }
        }

        private static string FindProfileIdsToRemove(NameValueCollection response)
        {
            foreach (var key in response.AllKeys)
            {
                // The predefined profile is recognised only by an exact, case-sensitive match on
                // this value. The default-name key pattern is tried before the general profile
                // pattern, and the first matching key's id is returned; null means there is
                // nothing to remove.
                if (ProfileToRemove.Equals(response[key]))
                {
                    // 1. Verify given a default name (ex. 2-Bandwith-Panorama)
                    Match match = VapixResponseRegex.ListStreamProfilesDefaultNameResponseExp.Match(key);
                    if (match.Success)
                    {
                        return match.Result("${id}");
                    }

                    // 2. If not, try find it in the stream profiles
                    Match matchStreamProfile = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (matchStreamProfile.Success)
                    {
                        return matchStreamProfile.Result("${id}");
                    }
                }
            }

            return null;
        }
    }
}
