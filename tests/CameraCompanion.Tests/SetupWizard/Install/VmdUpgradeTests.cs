/*
 * Checks that IVmdUpgrader moves a camera's motion recording rule from video motion to VMD 3. The
 * test first sets up a VideoMotion schedule through IScheduledRecordingService and confirms that
 * the rule holds a video motion condition, so a change can be seen. After UpgradeToVmd3Async the
 * ACC_Motion rule must have a VMD 3 condition and no video motion condition, and the VMD3
 * application must be running. Rules are read back each time through IActionRuleClient on a new
 * VapixDevice.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.Tests.SignIn;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard.Install
{
    /// <summary>
    /// The install's VMD upgrade on a stand-in camera that an earlier version of the program set up to record on video
    /// motion (VMD 1): VMD 3 is installed and the motion rule moved to its event.
    /// </summary>
    public sealed class VmdUpgradeTests : IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly WebServices webServices = new WebServices();
        private readonly WebServicesProgram program;

        public VmdUpgradeTests()
        {
            program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
        }

        public void Dispose()
        {
            program.Dispose();
            webServices.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task AMotionRuleOnVideoMotionIsMovedToVmd3()
        {
            var camera = network.Cameras[1];
            // One VapixCamera, using the camera's admin credentials, serves both the recording
            // setup and the upgrade.
            var vapixCamera = new VapixCamera(camera.Address, camera.Port, camera.AdminCredentials, 0, false, false);
            await program.Resolve<IScheduledRecordingService>().SetScheduledRecordConfigurationAsync(vapixCamera,
                new ScheduledRecordConfiguration(RecordingType.VideoMotion, "SD_DISK", true, "ACC_High", null, 0, 0), null, true);
            // This precondition shows that the rule starts out on video motion, so the later
            // assertions prove a change.
            Assert.Contains(MotionRule(await RulesAsync(camera)).ConditionDescriptions, d => RuleConditionApi.IsVideoMotion(d));

            await program.Resolve<IVmdUpgrader>().UpgradeToVmd3Async(vapixCamera, CancellationToken.None);

            var conditions = MotionRule(await RulesAsync(camera)).ConditionDescriptions;
            Assert.Contains(conditions, d => RuleConditionApi.IsVideoMotionDetection3(d));
            // The old condition must be gone, not just joined by the new one.
            Assert.DoesNotContain(conditions, d => RuleConditionApi.IsVideoMotion(d));
            // The application must also be running after the upgrade; Single requires exactly one
            // application named VMD3.
            Assert.True(camera.Applications.Single(application => application.Name == "VMD3").IsRunning);
        }

        private static ActionRule MotionRule(System.Collections.Generic.IEnumerable<ActionRule> rules)
        {
            // Matched by prefix with ordinal comparison; Single fails if no rule, or more than
            // one, starts with ACC_Motion.
            return rules.Single(rule => rule.Name.StartsWith("ACC_Motion", StringComparison.Ordinal));
        }

        private async Task<System.Collections.Generic.IList<ActionRule>> RulesAsync(StandInDevice camera)
        {
            // A new device for each call, so the rules are read as they are on the camera at that
            // moment.
            var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
            return await program.Resolve<IActionRuleClient>().ListActionRulesAsync(device, CancellationToken.None);
        }
    }
}
