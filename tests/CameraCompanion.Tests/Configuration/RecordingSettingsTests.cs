using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The recording settings of a camera's card and its recording profile dialog. Their view models use WPF types and
    /// cannot load here: the configurations they make (the card's CreateRecordConfiguration: the motion buffers from the
    /// setting for motion types, none for continuous; the dialog's chosen profile with the video settings made there) are
    /// made the same way and handed to the configuration service as they hand them.
    /// </summary>
    public sealed class RecordingSettingsTests : System.IDisposable
    {
        /// <summary>
        /// Started in a field initializer, which runs before the constructor body, so the program
        /// built there can use the network.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;
        private readonly ICameraConfigurationService service;
        private readonly Observer observer = new Observer();

        public RecordingSettingsTests()
        {
            program = new StandInProgram(network);
            device = network.Cameras[1];
            camera = program.AddToSite(device);
            service = program.Resolve<ICameraConfigurationService>();
            // Registered once for the whole test; Last stays null until the service publishes a
            // configuration.
            service.RegisterConfigurationObserver(camera, observer);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task MotionRecordingTurnedOffAndOnOnTheCardChangesTheMotionRuleOnly()
        {
            // The configuration published by the repair is the starting point for both tests.
            await service.RepairConfigurationErrorAsync(camera);
            var motion = observer.Last.MotionRecordConfiguration;
            Assert.True(motion.IsEnabled);

            // Card keeps the profile and the other fields of the published configuration and
            // changes only whether it is enabled.
            await service.SetCameraRecordConfigurationAsync(Card(motion, false, motion.StreamProfile), camera);

            Assert.False(observer.Last.MotionRecordConfiguration.IsEnabled);
            Assert.Equal("false", Rule("ACC_Motion").Attribute("Enabled").Value);
            // Continuous recording stays off throughout, so only the motion rule changes.
            Assert.Equal("false", Rule("ACC_Continuous").Attribute("Enabled").Value);

            // Built from the latest published configuration, not the first one, so whatever the
            // previous step changed is carried over.
            await service.SetCameraRecordConfigurationAsync(Card(observer.Last.MotionRecordConfiguration, true, motion.StreamProfile), camera);

            Assert.True(observer.Last.MotionRecordConfiguration.IsEnabled);
            Assert.Equal("true", Rule("ACC_Motion").Attribute("Enabled").Value);
            // The durations come from the default motion buffers setting through Card, which
            // copies them only for motion and custom types.
            Assert.Equal("5000", Parameter(Rule("ACC_Motion"), "pre_duration"));
            Assert.Equal("30000", Parameter(Rule("ACC_Motion"), "post_duration"));
            Assert.Equal("false", Rule("ACC_Continuous").Attribute("Enabled").Value);
        }

        [Fact]
        public async Task TheProfileDialogRecordsMotionWithTheLowProfileAndTheVideoSettingsChosenThere()
        {
            await service.RepairConfigurationErrorAsync(camera);
            var motion = observer.Last.MotionRecordConfiguration;
            var high = observer.Last.StreamProfiles.Single(profile => profile.Name == "ACC_High");
            // WithQuality applies 320x180 and 5 to the low profile; the assertions below find them
            // in the camera's profile parameters as resolution and fps.
            var low = observer.Last.StreamProfiles.Single(profile => profile.Name == "ACC_Low").WithQuality(new Resolution(320, 180), 5);
            // Before saving, the motion rule records with the high profile.
            Assert.Equal("streamprofile=ACC_High", Parameter(Rule("ACC_Motion"), "stream_options"));

            // What the dialog's OK saves: the motion configuration with the profile chosen, and the video settings' profiles.
            await service.SetCameraRecordConfigurationsAsync(new[] { Card(motion, true, low) }, camera, new UpdateStreamProfileParameters
            {
                Camera = camera,
                VapixCamera = camera.ToVapixCamera(false, false),
                IsMultistreamingEnabled = true,
                IsSwitchingLowActionRuleOnOrOff = false,
                StreamProfiles = new[] { high, low }
            });

            // Saving the dialog switches the motion rule to the low profile and keeps it enabled.
            Assert.Equal("streamprofile=ACC_Low", Parameter(Rule("ACC_Motion"), "stream_options"));
            Assert.Equal("true", Rule("ACC_Motion").Attribute("Enabled").Value);
            Assert.Contains("resolution=320x180", ProfileParameters("ACC_Low"));
            Assert.Contains("fps=5", ProfileParameters("ACC_Low"));
            // The published configuration agrees with the rule on the camera.
            Assert.Equal("ACC_Low", observer.Last.MotionRecordConfiguration.StreamProfile.Name);
        }

        // The card's configuration of a recording type turned on or off, with the profile chosen.
        private CameraRecordConfiguration Card(CameraRecordConfiguration c, bool isEnabled, StreamProfile profile)
        {
            // Resolved each time Card runs, so it reflects the setting's current value.
            var buffers = program.Resolve<IDefaultMotionBuffersSetting>().Value;
            // Motion and custom types get the setting's pre and post buffers; every other type,
            // such as continuous, gets 0 for both.
            var isMotion = c.RecordingType.IsMotionOrCustomType();
            return new CameraRecordConfiguration(c.RecordingType, profile, c.StorageId, isEnabled, c.Schedules, c.MotionDetectionWindow,
                c.ActiveScheduleIds, isMotion ? buffers.PreBuffer : 0, isMotion ? buffers.PostBuffer : 0, c.ConditionDescriptions, c.EnabledActionRuleNames);
        }

        private XElement Rule(string name)
        {
            // Single throws if the device has no rule with this name or more than one.
            return device.ActionRules.Single(rule => (string)rule.Attribute("Name") == name);
        }

        private static string Parameter(XElement rule, string name)
        {
            // Finds the parameter by its Name attribute at any depth under the rule and returns
            // its Value attribute.
            return (string)rule.Descendants("Parameter").Single(parameter => (string)parameter.Attribute("Name") == name).Attribute("Value");
        }

        private string ProfileParameters(string name)
        {
            // Scans groups S0 to S29 for the one with this name; First throws if none of those 30
            // matches.
            var group = Enumerable.Range(0, 30).Select(i => "StreamProfile.S" + i).First(g => device.GetParameter(g + ".Name") == name);
            return device.GetParameter(group + ".Parameters");
        }

        private class Observer : ICameraConfigurationObserver
        {
            /// <summary>
            /// Overwritten on each update, so it holds only the most recent configuration.
            /// </summary>
            public CameraConfiguration Last { get; private set; }

            public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
            {
                Last = cameraConfiguration;
            }
        }
    }
}
