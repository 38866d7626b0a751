/*
 * Replaces a camera's legacy motion and continuous stream profiles with the default high and low
 * profiles, and points the recording action rules at the new ones. UpgradeAsync runs only when a
 * profile carries the default motion or continuous name. It then deletes those profiles, creates a
 * high and a low profile if missing, and updates the motion and continuous action rules. The same
 * streamProfiles sequence passed in is read in every step, including after the device deletion.
 * That is how the later steps still find the old profiles and reuse their settings. Last, when the
 * camera supports multistreaming, it updates the low action rule or switches it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Media.StreamProfiles
{
    public class ActionRuleStreamProfileUpgradeService : IActionRuleStreamProfileUpgradeService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IStreamProfileService streamProfileService;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IResolutionsService resolutionsService;

        public ActionRuleStreamProfileUpgradeService(IActionRuleService actionRuleService,
                                                     IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
                                                     IStreamProfileService streamProfileService,
                                                     IStreamProfileSettingsService streamProfileSettingsService,
                                                     IResolutionsService resolutionsService)
        {
            this.actionRuleService = actionRuleService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.streamProfileService = streamProfileService;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.resolutionsService = resolutionsService;
        }

        /// <summary>
        /// Returns false without touching the device when no legacy profile exists, and true once
        /// the upgrade ran. Exceptions from the steps, other than the VapixExceptions caught in the
        /// low action rule step, propagate to the caller.
        /// </summary>
        public async Task<bool> UpgradeAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(actionRules);
            Parameter.RequiresNotNull(streamProfiles);

            var upgradeNeeded = IsUpgradeNeeded(camera, streamProfiles);
            if (!upgradeNeeded)
                return false;

            await PerformUpgradeAsync(camera, actionRules, streamProfiles, ct);

            return true;
        }

        /// <summary>
        /// Only a legacy motion or continuous name triggers an upgrade. Whether high or low
        /// profiles already exist does not matter here.
        /// </summary>
        public bool IsUpgradeNeeded(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
        {
            var motionName = streamProfileSettingsService.GetDefaultMotionProfileName(camera);
            var continuousName = streamProfileSettingsService.GetDefaultContinuousProfileName(camera);

            return streamProfiles.Any(profile => profile.Name == motionName || profile.Name == continuousName);
        }

        /// <summary>
        /// The order is required: deletion runs first, but creation and rule updates still use the
        /// caller's profile list to find the old motion and continuous profiles.
        /// </summary>
        private async Task PerformUpgradeAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            Log.Info("Performing upgrade for camera {0} - video source {1}", camera, camera.VideoSourceIndex);
            await DeleteOldStreamProfilesAsync(camera, streamProfiles);
            await CreateMissingStreamProfilesAsync(camera, streamProfiles, ct);
            await UpdateActionRulesAsync(camera, streamProfiles, actionRules, ct);
            Log.Info("Upgrade finished for camera {0} - video source {1}", camera, camera.VideoSourceIndex);
        }

        private async Task DeleteOldStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
        {
            var motion = streamProfileSettingsService.GetDefaultMotionProfileName(camera);
            var continuous = streamProfileSettingsService.GetDefaultContinuousProfileName(camera);

            // When only one legacy profile exists, only that one is removed. In the upgrade path
            // at least one always matches.
            var oldStreamProfiles = streamProfiles.Where(profile => profile.Name.Equals(motion) || profile.Name.Equals(continuous));
            await streamProfileService.RemoveStreamProfilesAsync(camera, oldStreamProfiles);
        }

        /// <summary>
        /// Each of high and low is added only if no profile with its default name already exists.
        /// If both exist, CreateStreamProfilesAsync is called with an empty list.
        /// </summary>
        private async Task CreateMissingStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            var defaultHighName = streamProfileSettingsService.GetDefaultHighProfileName(camera);
            var defaultLowName = streamProfileSettingsService.GetDefaultLowProfileName(camera);

            var motionProfile = TryExtractMotionProfile(camera, streamProfiles);
            var continuousProfile = TryExtractContinuousProfile(camera, streamProfiles);

            var streamProfilesToAdd = new List<StreamProfile>();

            if (!streamProfiles.Contains(profile => profile.Name.Equals(defaultHighName)))
            {
                var highProfile = await DetermineHighProfileAsync(camera, motionProfile, continuousProfile, ct);
                streamProfilesToAdd.Add(highProfile);
            }

            if (!streamProfiles.Contains(profile => profile.Name.Equals(defaultLowName)))
            {
                var lowProfile = await DetermineLowProfileAsync(camera, motionProfile, continuousProfile, ct);
                streamProfilesToAdd.Add(lowProfile);
            }

            await streamProfileService.CreateStreamProfilesAsync(camera, streamProfilesToAdd, ct);
        }

        /// <summary>
        /// Builds the high profile from the legacy profiles whose resolution counts as high. Each
        /// is renamed with the default high name and description, but keeps its id, frame rate,
        /// resolution, encoding and extra parameters. If both qualify, GetHighest picks one: for
        /// example, motion 1920x1080 (2073600 pixels) beats continuous 1280x720 (921600). If only
        /// continuous qualifies, GetHighest(null, x) returns it. If neither does, the service's
        /// default high profile is fetched.
        /// </summary>
        private async Task<StreamProfile> DetermineHighProfileAsync(VapixCamera camera, StreamProfile motionProfile, StreamProfile continuousProfile, CancellationToken ct)
        {
            var defaultProfile = streamProfileSettingsService.GetDefaultHighStreamProfile(camera);
            StreamProfile motionHigh = null;
            if (IsHigh(motionProfile))
            {
                motionHigh = motionProfile.WithNameAndDescription(defaultProfile.Name, defaultProfile.Description);
            }

            if (IsHigh(continuousProfile))
            {
                var continuousHigh = continuousProfile.WithNameAndDescription(defaultProfile.Name, defaultProfile.Description);
                return GetHighest(motionHigh, continuousHigh);
            }

            return motionHigh ?? await streamProfileService.GetDefaultHighStreamProfileAsync(camera, ct);
        }

        /// <summary>
        /// Mirror of DetermineHighProfileAsync for low resolutions. It uses GetLowest, so the
        /// smaller profile wins, and it falls back to the service's default low profile.
        /// </summary>
        private async Task<StreamProfile> DetermineLowProfileAsync(VapixCamera camera, StreamProfile motionProfile, StreamProfile continuousProfile, CancellationToken ct)
        {
            var defaultProfile = streamProfileSettingsService.GetDefaultLowStreamProfile(camera);
            StreamProfile motionLow = null;
            if (IsLow(motionProfile))
            {
                motionLow = motionProfile.WithNameAndDescription(defaultProfile.Name, defaultProfile.Description);
            }

            if (IsLow(continuousProfile))
            {
                var continuousLow = continuousProfile.WithNameAndDescription(defaultProfile.Name, defaultProfile.Description);
                return GetLowest(motionLow, continuousLow);
            }

            return motionLow ?? await streamProfileService.GetDefaultLowStreamProfileAsync(camera, ct);
        }

        /// <summary>
        /// A missing rule is logged and skipped, so the update call may get zero, one or two rules.
        /// The low action rule step always runs afterwards.
        /// </summary>
        private async Task UpdateActionRulesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            var motionProfile = TryExtractMotionProfile(camera, streamProfiles);
            var continuousProfile = TryExtractContinuousProfile(camera, streamProfiles);

            var motionActionRule = TryUpdateMotionActionRule(camera, motionProfile, actionRules);
            var continuousActionRule = TryUpdateContinuousActionRule(camera, continuousProfile, actionRules);

            var updatedActionRules = new List<ActionRule>();

            if (motionActionRule != null)
            {
                updatedActionRules.Add(motionActionRule);
            }

            if (continuousActionRule != null)
            {
                updatedActionRules.Add(continuousActionRule);
            }

            await actionRuleService.UpdateActionRulesAsync(camera, updatedActionRules, ct);
            await UpdateOrCreateLowActionRuleDuringUpgradeAsync(camera, ct);
        }

        /// <summary>
        /// Runs only when multistreaming is supported. An existing low rule is updated. Otherwise
        /// one is switched on only when both the motion and the continuous record rules exist. A
        /// VapixException is logged rather than thrown, so a failure here still lets UpgradeAsync
        /// return true.
        /// </summary>
        private async Task UpdateOrCreateLowActionRuleDuringUpgradeAsync(VapixCamera camera, CancellationToken ct)
        {
            var resolutions = await resolutionsService.GetResolutionsAsync(camera, ct);
            if (actionRuleService.IsMultistreamingSupported(camera, resolutions, true))
            {
                var lowActionRulePresent = await actionRuleService.IsLowActionRulePresentAsync(camera, ct);

                if (lowActionRulePresent)
                {
                    try
                    {
                        await actionRuleService.UpdateLowActionRulesIfPresentAsync(camera, ct);
                    }
                    catch (VapixException e)
                    {
                        Log.Warn("Failed to update existing low action rule {0}, {1}", camera, e);
                    }

                    // Returning here keeps the switch-on branch below from running when a low rule
                    // already exists.
                    return;
                }

                // Rules are listed fresh from the device, after UpdateActionRulesAsync has run,
                // not taken from the caller's list.
                var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);
                var track2Present = actionRules.Any(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetContinuousActionRuleName(camera)));

                if (actionRules.Any(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetMotionActionRuleName(camera))) && track2Present)
                {
                    try
                    {
                        await actionRuleService.UpdateLowActionRuleSwitchAsync(camera, true, ct);
                    }
                    catch (VapixException e)
                    {
                        Log.Warn("Failed to create the low action rule {0}, {1}", camera, e);
                    }
                }
            }
        }

        private ActionRule TryUpdateMotionActionRule(VapixCamera camera, StreamProfile motionProfile, IEnumerable<ActionRule> actionRules)
        {
            var actionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);
            return TryUpdateActionRule(camera, motionProfile, actionRules, actionRuleName, true);
        }

        private ActionRule TryUpdateContinuousActionRule(VapixCamera camera, StreamProfile continuousProfile, IEnumerable<ActionRule> actionRules)
        {
            var actionRuleName = recordActionRuleNameBuilder.GetContinuousActionRuleName(camera);
            return TryUpdateActionRule(camera, continuousProfile, actionRules, actionRuleName, false);
        }

        /// <summary>
        /// Returns null when no rule has the exact name. UpdateActionRulesAsync drops null results
        /// before sending.
        /// </summary>
        private ActionRule TryUpdateActionRule(VapixCamera camera, StreamProfile streamProfile, IEnumerable<ActionRule> actionRules, string actionRuleName, bool useHighProfileAsDefault)
        {
            var actionRule = actionRules.FirstOrDefault(rule => rule.Name.Equals(actionRuleName));
            if (actionRule == null)
            {
                Log.Warn("Action rule {0} does not exist.", actionRuleName);
                return null;
            }

            var profileName = GetProfileName(camera, streamProfile, useHighProfileAsDefault);
            return actionRuleService.TryUpdateActionRuleWithStreamProfile(camera, actionRule, profileName);
        }

        /// <summary>
        /// The low check runs after the high check, so a resolution that reports both ends up with
        /// the low name. When the profile is null or neither check holds, the fallback decides. For
        /// example, a missing continuous profile (useHighProfileAsDefault false) maps the
        /// continuous rule to the default low name.
        /// </summary>
        private string GetProfileName(VapixCamera camera, StreamProfile streamProfile, bool useHighProfileAsDefault)
        {
            string profileName = null;
            if (IsHigh(streamProfile))
            {
                profileName = streamProfileSettingsService.GetDefaultHighProfileName(camera);
            }

            if (IsLow(streamProfile))
            {
                profileName =  streamProfileSettingsService.GetDefaultLowProfileName(camera);
            }

            profileName = profileName ?? (useHighProfileAsDefault
                        ? streamProfileSettingsService.GetDefaultHighProfileName(camera)
                        : streamProfileSettingsService.GetDefaultLowProfileName(camera));

            return profileName;
        }

        /// <summary>
        /// Takes the first profile whose name exactly equals the default motion name, or null if
        /// none does.
        /// </summary>
        private StreamProfile TryExtractMotionProfile(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
        {
            var motionName = streamProfileSettingsService.GetDefaultMotionProfileName(camera);
            return streamProfiles.FirstOrDefault(profile => profile.Name.Equals(motionName));
        }

        private StreamProfile TryExtractContinuousProfile(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
        {
            var continuousName = streamProfileSettingsService.GetDefaultContinuousProfileName(camera);
            return streamProfiles.FirstOrDefault(profile => profile.Name.Equals(continuousName));
        }

        /// <summary>
        /// A larger pixel count wins, and on a tie the higher frame rate wins. On equal frame rates
        /// the second profile wins. For example, 1920x1080 at 15 against 1920x1080 at 30 returns
        /// second. A null first returns second, and second must not be null. Frame rates compare as
        /// plain integers, so 0 ranks below any positive rate.
        /// </summary>
        private static StreamProfile GetHighest(StreamProfile first, StreamProfile second)
        {
            if (first == null)
                return second;

            if (first.VideoResolution.PixelCount > second.VideoResolution.PixelCount)
                return first;

            if (first.VideoResolution.PixelCount == second.VideoResolution.PixelCount)
            {
                return first.FrameRate > second.FrameRate ? first : second;
            }

            return second;
        }

        /// <summary>
        /// A smaller pixel count wins, and on a tie first wins only with a strictly lower frame
        /// rate; otherwise second is returned. A null first returns second.
        /// </summary>
        private static StreamProfile GetLowest(StreamProfile first, StreamProfile second)
        {
            if (first == null)
                return second;

            if (first.VideoResolution.PixelCount < second.VideoResolution.PixelCount)
                return first;

            if (first.VideoResolution.PixelCount == second.VideoResolution.PixelCount)
            {
                return first.FrameRate < second.FrameRate ? first : second;
            }

            return second;
        }

        /// <summary>
        /// A null profile counts as neither high nor low. The resolution itself decides the class.
        /// </summary>
        private static bool IsHigh(StreamProfile streamProfile)
        {
            return streamProfile != null && streamProfile.VideoResolution.IsHigh;
        }

        private static bool IsLow(StreamProfile streamProfile)
        {
            return streamProfile != null && streamProfile.VideoResolution.IsLow;
        }
    }
}
