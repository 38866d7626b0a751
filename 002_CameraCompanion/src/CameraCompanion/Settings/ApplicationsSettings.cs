/*
 * Defines the application's settings as small classes that each fix a default value by passing it
 * to a base-class constructor and expose it through one or more feature interfaces. Features
 * therefore depend on an interface such as IDiscoveryTimeoutSetting rather than on these classes.
 * Read-only bases carry constants, while ApplicationSetting, UserSetting and UserSiteSetting
 * subclasses start from a default that can be replaced through Value. A few classes add derived
 * properties: DiscoveryTimeout and PlaybackJumpTime convert between seconds and TimeSpan, and
 * MinAcapVmd2 and MinAcapVmd3 parse a version string. Several classes implement same-named
 * interfaces from different namespaces, so one definition serves every consumer of that value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using Telvonex.Core.DependencyInjection;

using CameraCompanion.ApplicationStartup.Services.Private;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Configuration.Private.Cameras.Private.AddCameras;
using CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp;
using CameraCompanion.Configuration.Private.Cameras.Private.Storage;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private;
using CameraCompanion.LogIn.Private;
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.Video.Private;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Settings
{
    using global::Common.Settings;

    /// <summary>
    /// Pairs a fixed value with the IApplicationSiteSetting marker by handing it unchanged to
    /// ReadSetting; unlike ApplicationSiteSetting below, it has no writable base, so the
    /// constructor argument is the value itself rather than a default.
    /// </summary>
    public class ApplicationSiteReadOnlySetting<T> : ReadSetting<T>, IApplicationSiteSetting<T>
    {
        public ApplicationSiteReadOnlySetting(T value) : base(value)
        {
        }
    }

    /// <summary>
    /// Writable counterpart of ApplicationSiteReadOnlySetting: the constructor argument is only the
    /// starting value that ReadWriteSetting holds until something assigns a new one.
    /// </summary>
    public class ApplicationSiteSetting<T> : ReadWriteSetting<T>, IApplicationSiteSetting<T>
    {
        public ApplicationSiteSetting(T defaultValue) : base(defaultValue)
        {
        }
    }

    /// <summary>
    /// Same pattern as ApplicationSiteReadOnlySetting, but tagged with IUserSiteSetting instead, so
    /// code that filters on the marker interface can tell user-site values from application-site
    /// ones.
    /// </summary>
    public class UserReadOnlySetting<T> : ReadSetting<T>, IUserSiteSetting<T>
    {
        public UserReadOnlySetting(T value) : base(value)
        {
        }
    }

    /// <summary>
    /// Writable user-site variant; SitePassword at the end of the file is the one class here built
    /// on it.
    /// </summary>
    public class UserSiteSetting<T> : ReadWriteSetting<T>, IUserSiteSetting<T>
    {
        public UserSiteSetting(T defaultValue) : base(defaultValue)
        {
        }
    }

    #region ApplicationSiteSetting

    /// <summary>
    /// Holds the currently selected site as a SettingsGroupSerializable; SiteList further down
    /// stores a list of the same type, so one group object can be moved between the current slot
    /// and the list without conversion.
    /// </summary>
    internal class CurrentSite
        : ApplicationSetting<SettingsGroupSerializable>, Sites.Private.ICurrentSettingsGroupSetting
    {
        public CurrentSite()
            : base(new SettingsGroupSerializable())
        {
        }
    }

    #pragma warning disable SA1402 // File may only contain a single class

    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification =
        "It is convenient to implement all settings in the same file")]
    internal class DiscoveryOptions
        : ApplicationReadOnlySetting<DiscoveryOptionsSettings>, IDiscoveryOptionsSettings
    {
        public DiscoveryOptions()
            : base(new DiscoveryOptionsSettings())
        {
        }
    }

    /// <summary>
    /// Value is a count of seconds, as Timeout shows; changing the literal below changes the
    /// discovery wait directly.
    /// </summary>
    internal class DiscoveryTimeout : ApplicationReadOnlySetting<int>, IDiscoveryTimeoutSetting
    {
        public DiscoveryTimeout()
            : base(45)
        {
        }

        /// <summary>
        /// Computed on each read, so it follows Value: the default 45 gives a TimeSpan of 00:00:45.
        /// </summary>
        public TimeSpan Timeout => TimeSpan.FromSeconds(Value);
    }

    /// <summary>
    /// The limit is a constant handed to ReadSetting; consumers get it through ICameraLimitSetting.
    /// </summary>
    internal class CameraLimit : ApplicationReadOnlySetting<int>, Sites.ICameraLimitSetting
    {
        public CameraLimit()
            : base(16)
        {
        }
    }

    /// <summary>
    /// The four IAdminUserNameSetting interfaces share a simple name, so each is written with its
    /// namespace to keep them apart; because one class implements all of them, changing the string
    /// here changes the admin account name for every one of those consumers at once.
    /// </summary>
    internal class CameraAdminUserName
        : ApplicationReadOnlySetting<string>,
            CameraCompanion.Configuration.Private.Cameras.Private.AddCameras.IAdminUserNameSetting,
            CameraCompanion.Cameras.AddCameras.IAdminUserNameSetting,
            Sites.Access.User.Private.CameraUsers.IAdminUserNameSetting,
            SetupWizard.InstallCameras.Private.IAdminUserNameSetting
    {
        public CameraAdminUserName()
            : base("ACCAdmin")
        {
        }
    }

    /// <summary>
    /// The operator and viewer names below follow the same pattern as the admin name but serve only
    /// the CameraUsers consumers.
    /// </summary>
    internal class CameraOperatorUserName
        : ApplicationReadOnlySetting<string>, Sites.Access.User.Private.CameraUsers.IOperatorUserNameSetting
    {
        public CameraOperatorUserName()
            : base("ACCOperator")
        {
        }
    }

    internal class CameraViewerUserName
        : ApplicationReadOnlySetting<string>, Sites.Access.User.Private.CameraUsers.IViewerUserNameSetting
    {
        public CameraViewerUserName()
            : base("ACCViewer")
        {
        }
    }

    /// <summary>
    /// The three action names and the four rule names further down are separate classes, even where
    /// their strings look alike, so each consumer injects the one interface it needs and the names
    /// can be changed one at a time.
    /// </summary>
    internal class CameraContinuousActionName
        : ApplicationReadOnlySetting<string>, Recordings.ActionRules.Private.IContinuousActionNameSetting
    {
        public CameraContinuousActionName()
            : base("ACC_ContinuousAction")
        {
        }
    }

    internal class CameraMotionActionName
        : ApplicationReadOnlySetting<string>, Recordings.ActionRules.Private.IMotionActionNameSetting
    {
        public CameraMotionActionName()
            : base("ACC_MotionAction")
        {
        }
    }

    internal class CameraLowActionName
        : ApplicationReadOnlySetting<string>, Recordings.ActionRules.Private.ILowActionNameSetting
    {
        public CameraLowActionName()
            : base("ACC_LowAction")
        {
        }
    }

    /// <summary>
    /// The include and exclude motion window names are separate settings with distinct strings; a
    /// consumer that tells the two windows apart by name relies on them staying different.
    /// </summary>
    internal class CameraMotionDetectionWindowName
        : ApplicationReadOnlySetting<string>, IMotionWindowNameSetting
    {
        public CameraMotionDetectionWindowName()
            : base("ACC_Window")
        {
        }
    }

    internal class CameraExcludeMotionDetectionWindowName
        : ApplicationReadOnlySetting<string>, IExcludeMotionWindowNameSetting
    {
        public CameraExcludeMotionDetectionWindowName()
            : base("ACC_Exclude")
        {
        }
    }

    /// <summary>
    /// Action rule names (LED, continuous, motion, low quality) are kept apart from the action
    /// names above by their interfaces: IContinuousActionRuleNameSetting versus
    /// IContinuousActionNameSetting, for example.
    /// </summary>
    internal class CameraLedActionRuleName
        : ApplicationReadOnlySetting<string>, ILedActionRuleNameSetting
    {
        public CameraLedActionRuleName()
            : base("ACC_LED")
        {
        }
    }

    internal class CameraContinuousActionRuleName
        : ApplicationReadOnlySetting<string>, IContinuousActionRuleNameSetting
    {
        public CameraContinuousActionRuleName()
            : base("ACC_Continuous")
        {
        }
    }

    internal class CameraMotionActionRuleName
        : ApplicationReadOnlySetting<string>, IMotionActionRuleNameSetting
    {
        public CameraMotionActionRuleName()
            : base("ACC_Motion")
        {
        }
    }

    internal class CameraLowQualityActionRuleName
        : ApplicationReadOnlySetting<string>, ILowActionRuleNameSetting
    {
        public CameraLowQualityActionRuleName()
            : base("ACC_Low")
        {
        }
    }

    /// <summary>
    /// Implements two ICleanupMaxAgeDefaultValueSetting interfaces, one from device storage and one
    /// from camera storage configuration, so both read the same default.
    /// </summary>
    internal class CleanupMaxAgeDefaultValue
        : ApplicationReadOnlySetting<int>,
            Devices.Storage.Private.ICleanupMaxAgeDefaultValueSetting,
            Configuration.Private.Cameras.Private.Storage.ICleanupMaxAgeDefaultValueSetting
    {
        public CleanupMaxAgeDefaultValue()
            : base(6993)
        {
        }
    }

    /// <summary>
    /// A separate default for network shares, independent of the value in
    /// CleanupMaxAgeDefaultValue; changing one does not affect the other.
    /// </summary>
    internal class CleanupAgeNetworkShareDefault
        : ApplicationReadOnlySetting<int>, Devices.Storage.ICleanupAgeNetworkShareDefaultSetting
    {
        public CleanupAgeNetworkShareDefault()
            : base(14)
        {
        }
    }

    /// <summary>
    /// The object initializer sets PreBuffer and PostBuffer on a new BufferDurationsSerializable
    /// built in this constructor, so each instance of this setting gets its own object.
    /// </summary>
    internal class DefaultMotionDetectionBufferDurations
        : ApplicationReadOnlySetting<Recordings.ActionRules.Private.BufferDurationsSerializable>, IDefaultMotionBuffersSetting
    {
        public DefaultMotionDetectionBufferDurations()
            : base(new Recordings.ActionRules.Private.BufferDurationsSerializable {PreBuffer = 5000, PostBuffer = 30000})
        {
        }
    }

    /// <summary>
    /// High-quality profile: h264 at 15 frames per second and 1920x1080; the resolution is a
    /// width-by-height string, not two numbers.
    /// </summary>
    internal class DefaultStreamProfileHighQuality
        : ApplicationReadOnlySetting<DefaultStreamProfile>, IDefaultStreamProfileHighQualitySetting
    {
        public DefaultStreamProfileHighQuality()
            : base(
                new DefaultStreamProfile
                    {
                        NamePrefix = "ACC_High",
                        Description = "Camera Companion high quality stream",
                        VideoEncoding = "h264",
                        FrameRate = 15,
                        VideoResolution = "1920x1080"
                    }
            )
        {
        }
    }

    /// <summary>
    /// Low-quality counterpart: same encoding, but 640x360 at 5 frames per second. Unlike the
    /// high-quality profile, it also sets Id.
    /// </summary>
    internal class DefaultStreamProfileLowQuality
        : ApplicationReadOnlySetting<DefaultStreamProfile>, IDefaultStreamProfileLowQualitySetting
    {
        public DefaultStreamProfileLowQuality()
            : base(
                new DefaultStreamProfile
                    {
                        NamePrefix = "ACC_Low",
                        Id = string.Empty,
                        Description = "Camera Companion low quality stream",
                        VideoEncoding = "h264",
                        VideoResolution = "640x360",
                        FrameRate = 5
                    }
            )
        {
        }
    }

    /// <summary>
    /// Wraps a freshly constructed ConnectionConfiguration; whatever defaults that type sets in its
    /// constructor become this setting's value.
    /// </summary>
    internal class ConnectionConfigurationSetting
        : ApplicationReadOnlySetting<ConnectionConfiguration>, Media.Video.Private.IConnectionConfigurationSetting
    {
        public ConnectionConfigurationSetting()
            : base(new ConnectionConfiguration())
        {
        }
    }

    /// <summary>
    /// The integer literal becomes a double through the base constructor's parameter type; the
    /// thumbnail limit below is lower, 30 against 125.
    /// </summary>
    internal class FrameRateLimitMainPlayback : ApplicationReadOnlySetting<double>, IFrameRateLimitMainPlayback
    {
        public FrameRateLimitMainPlayback()
            : base(125)
        {
        }
    }

    /// <summary>
    /// Like ConnectionConfigurationSetting, it defaults to a new instance, so the effective values
    /// live in MediaStreamingConfiguration's own initialisation.
    /// </summary>
    internal class MediaStreamingConfigurationSetting
        : ApplicationReadOnlySetting<MediaStreamingConfiguration>, Media.Streaming.IMediaStreamingConfigurationSetting
    {
        public MediaStreamingConfigurationSetting()
            : base(new MediaStreamingConfiguration())
        {
        }
    }

    internal class FrameRateLimitThumbnailPlayback
        : ApplicationReadOnlySetting<double>, IFrameRateLimitThumbnailPlayback
    {
        public FrameRateLimitThumbnailPlayback()
            : base(30)
        {
        }
    }

    /// <summary>
    /// The update settings object comes from AutomaticCheckForUpdateSettings' constructor, and
    /// IsInitialUpdateCheck and UpdateCheckPerformed below keep the writable update state.
    /// </summary>
    internal class AutomaticCheckForUpdate
        : ApplicationReadOnlySetting<AutomaticCheckForUpdateSettings>, IAutomaticCheckForUpdateSettings
    {
        public AutomaticCheckForUpdate()
            : base(new AutomaticCheckForUpdateSettings())
        {
        }
    }

    /// <summary>
    /// A composite format string with placeholders {0}, {1} and {2} in the current, os and lang
    /// query parameters; a caller formatting it with string.Format must supply at least three
    /// arguments in that order, or a FormatException is thrown.
    /// </summary>
    internal class UpdateServerAddress : ApplicationReadOnlySetting<string>, IUpdateServerAddressSetting
    {
        public UpdateServerAddress()
            : base(
                "http://www.vendor.example/r?keyword=prodversion&product=acc&current={0}&os={1}&lang={2}")
        {
        }
    }

    /// <summary>
    /// The interval is passed as a plain int; the interface, not this class, fixes its unit.
    /// </summary>
    internal class DiagnosticsLoggingInterval
        : ApplicationReadOnlySetting<int>, IDiagnosticsLoggingIntervalSetting
    {
        public DiagnosticsLoggingInterval()
            : base(600000)
        {
        }
    }

    internal class NetworkShareName
        : ApplicationReadOnlySetting<string>, INetworkShareNameSetting
    {
        public NetworkShareName()
            : base("ACC_Share")
        {
        }
    }

    /// <summary>
    /// The only class in this file marked SingleInstance; it implements both INtpServerSetting
    /// interfaces, so the setup wizard and the NTP configuration command read the same server name.
    /// </summary>
    [SingleInstance]
    internal class NtpServer
        : ApplicationReadOnlySetting<string>,
            SetupWizard.InstallCameras.Private.INtpServerSetting,
            Configuration.Private.Cameras.Private.Commands.Private.Ntp.INtpServerSetting
    {
        public NtpServer()
            : base("ntp.vendor.example")
        {
        }
    }

    /// <summary>
    /// Implements two IRemoteAccessTopLevelDomainNameSetting interfaces, one used during
    /// application startup and one in remote access, so both get the same value.
    /// </summary>
    internal class RemoteAccessTopLevelDomainNameSetting
        : ApplicationReadOnlySetting<string>,
            ApplicationStartup.Services.IRemoteAccessTopLevelDomainNameSetting,
            RemoteAccess.IRemoteAccessTopLevelDomainNameSetting
    {
        public RemoteAccessTopLevelDomainNameSetting()
            : base("remote")
        {
        }
    }

    /// <summary>
    /// Public, unlike most settings here. MinVersion calls Version.Parse on each read, so "1.10"
    /// yields major 1, minor 10. That compares greater than 1.9 because components compare as
    /// numbers, where a string comparison would order them the other way.
    /// </summary>
    public class MinAcapVmd2 : ApplicationReadOnlySetting<string>, Recordings.MotionDetection.Private.Vmd2.IMinAcapVmd2Setting
    {
        public MinAcapVmd2()
            : base("1.10")
        {
        }

        /// <summary>
        /// Version.Parse throws if Value is not a valid version string, so a malformed literal
        /// fails at the first read of MinVersion, not at construction.
        /// </summary>
        public Version MinVersion => Version.Parse(Value);
    }

    /// <summary>
    /// Same pattern as MinAcapVmd2: "2.11" parses to major 2, minor 11.
    /// </summary>
    public class MinAcapVmd3 : ApplicationReadOnlySetting<string>, Recordings.MotionDetection.Private.Vmd3.IMinAcapVmd3Setting
    {
        public MinAcapVmd3()
            : base("2.11")
        {
        }

        public Version MinVersion => Version.Parse(Value);
    }

    /// <summary>
    /// The nested collection initializer calls Add on the List that SerializableList already
    /// exposes instead of assigning a new list, so the three hosts keep the order written. The SOAP
    /// host is kept in its own property.
    /// </summary>
    internal class TelvonexWebServices
        : ApplicationReadOnlySetting<WebServiceHosts>, ITelvonexWebServicesSetting
    {
        public TelvonexWebServices()
            : base(new WebServiceHosts
                       {
                           TelvonexWebServiceHosts = new SerializableList<string>
                                                     {
                                                         List =
                                                             {
                                                                 "https://ws01.vendor.example/",
                                                                 "https://ws02.vendor.example/",
                                                                 "https://ws03.vendor.example/"
                                                             }
                                                     },
                           TelvonexSoapWebServiceHost = "https://soap.vendor.example"
                       })
        {
        }
    }

    #endregion

    #region UserSetting

    /// <summary>
    /// The default is the user's Personal folder combined with a localized folder name from
    /// resources; it is computed when this object is constructed, so it reflects the profile and
    /// resource culture in effect at that moment.
    /// </summary>
    internal class RecordingsDirectorySetting
        : UserSetting<string>, Recordings.Export.Private.IRecordingsDirectorySetting
    {
        public RecordingsDirectorySetting()
            : base(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Properties.Resources.ExportViewModel_DefaultExportFolderName))
        {
        }
    }

    /// <summary>
    /// The main window and the two dialogs below all store a WindowPropertiesSerializable, each
    /// starting from a new instance, and are told apart only by their interfaces.
    /// </summary>
    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification =
        "It is convenient to implement all settings in the same file")]
    internal class MainWindowProperties
        : UserSetting<Common.UI.ConsistentDialogs.WindowPropertiesSerializable>, ApplicationWindow.Private.IMainWindowPropertiesSetting
    {
        public MainWindowProperties()
            : base(new Common.UI.ConsistentDialogs.WindowPropertiesSerializable())
        {
        }
    }

    internal class FrameByFrameDialogSettings
        : UserSetting<Common.UI.ConsistentDialogs.WindowPropertiesSerializable>,
            Recordings.Investigation.Private.IFrameByFrameDialogSettings
    {
        public FrameByFrameDialogSettings()
            : base(new Common.UI.ConsistentDialogs.WindowPropertiesSerializable())
        {
        }
    }

    internal class VideoSettingsDialogSettings
        : UserSetting<Common.UI.ConsistentDialogs.WindowPropertiesSerializable>,
            Recordings.Profiles.Settings.IVideoSettingsDialogSettings
    {
        public VideoSettingsDialogSettings()
            : base(new Common.UI.ConsistentDialogs.WindowPropertiesSerializable())
        {
        }
    }

    /// <summary>
    /// Built like RecordingsDirectorySetting: Personal folder plus a localized subfolder name,
    /// resolved at construction.
    /// </summary>
    internal class SnapshotDirectorySetting : UserSetting<string>, ISnapshotDirectorySetting
    {
        public SnapshotDirectorySetting()
            : base(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Properties.Resources.Snapshot_DefaultFolderName))
        {
        }
    }

    /// <summary>
    /// Unlike the export and snapshot folders, the default is the Personal folder itself, with no
    /// subfolder appended.
    /// </summary>
    internal class SystemReportDirectorySetting
        : UserSetting<string>, ApplicationWindow.Menu.Private.SystemReport.ISystemReportDirectorySetting
    {
        public SystemReportDirectorySetting()
            : base(Environment.GetFolderPath(Environment.SpecialFolder.Personal))
        {
        }
    }

    /// <summary>
    /// Live view and recordings each keep their own selection control height, both starting at 150,
    /// so resizing one does not move the other.
    /// </summary>
    internal class CameraSelectionControlHeightLiveView
        : UserSetting<double>, LiveView.Private.ICameraSelectionControlHeightLiveViewSetting
    {
        public CameraSelectionControlHeightLiveView()
            : base(150)
        {
        }
    }

    internal class CameraSelectionControlHeightRecordings
        : UserSetting<double>, Recordings.Thumbnails.ICameraSelectionControlHeightRecordingsSetting
    {
        public CameraSelectionControlHeightRecordings()
            : base(150)
        {
        }
    }

    /// <summary>
    /// Value holds whole seconds; TimeSpanValue below is the TimeSpan view of the same stored
    /// number.
    /// </summary>
    internal class PlaybackJumpTime : UserSetting<int>, Recordings.Playback.IPlaybackJumpTimeSetting
    {
        public PlaybackJumpTime()
            : base(5)
        {
        }

        /// <summary>
        /// The getter converts seconds to a TimeSpan, and the setter casts TotalSeconds to int,
        /// which drops the fractional part: assigning 2.9 seconds stores 2, and reading back gives
        /// 00:00:02.
        /// </summary>
        public TimeSpan TimeSpanValue
        {
            get => TimeSpan.FromSeconds(Value);
            set => Value = (int) value.TotalSeconds;
        }
    }

    internal class VideoStretchSetting : UserSetting<bool>, LiveView.FullScreen.IVideoStretchSetting
    {
        public VideoStretchSetting()
            : base(true)
        {
        }
    }

    /// <summary>
    /// Volume and mute are separate settings for both live view and recordings, so the stored
    /// volume is kept whatever the mute flag holds.
    /// </summary>
    internal class LiveViewVolumeSetting
        : UserSetting<int>, LiveView.Audio.Private.ILiveViewVolumeSetting
    {
        public LiveViewVolumeSetting()
            : base(75)
        {
        }
    }

    internal class LiveViewMuteSetting
        : UserSetting<bool>, LiveView.Audio.Private.ILiveViewMuteSetting
    {
        public LiveViewMuteSetting()
            : base(false)
        {
        }
    }

    internal class RecordingsVolumeSetting
        : UserSetting<int>, Recordings.Audio.Private.IRecordingsVolumeSetting
    {
        public RecordingsVolumeSetting()
            : base(75)
        {
        }
    }

    internal class RecordingsMuteSetting
        : UserSetting<bool>, Recordings.Audio.Private.IRecordingsMuteSetting
    {
        public RecordingsMuteSetting()
            : base(false)
        {
        }
    }

    /// <summary>
    /// The two playback flags below both default to true and are read through separate interfaces
    /// in Recordings.Playback.
    /// </summary>
    internal class ShowVideoInThumbnails : UserSetting<bool>, Recordings.Playback.IShowVideoInThumbnailsSetting
    {
        public ShowVideoInThumbnails()
            : base(true)
        {
        }
    }

    internal class PreferHigherQualityVideo
        : UserSetting<bool>, Recordings.Playback.IPreferHigherQualityVideoSetting
    {
        public PreferHigherQualityVideo()
            : base(true)
        {
        }
    }

    #endregion

    #region ApplicationSetting

    /// <summary>
    /// Application-scope settings start here: they derive from ApplicationSetting rather than
    /// UserSetting, so their values are not tied to a user or site marker.
    /// </summary>
    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification =
        "It is convenient to implement all settings in the same file")]
    internal class ContactInformationSetting
        : ApplicationSetting<Configuration.ContactInformation.ContactInformationSerializable>,
            Configuration.ContactInformation.IContactInformationSetting
    {
        public ContactInformationSetting()
            : base(new Configuration.ContactInformation.ContactInformationSerializable())
        {
        }
    }

    /// <summary>
    /// Holds every known site as a list of the same group type CurrentSite uses, starting from a
    /// new, empty SerializableList.
    /// </summary>
    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification =
        "It is convenient to implement all settings in the same file")]
    internal class SiteList
        : ApplicationSetting<SerializableList<SettingsGroupSerializable>>, Sites.Private.ISettingsGroupListSetting
    {
        public SiteList()
            : base(new SerializableList<SettingsGroupSerializable>())
        {
        }
    }

    internal class ShowDigitalSignatureOptions
        : ApplicationSetting<bool>, Recordings.Export.DigitalSignature.IShowDigitalSignatureOptions
    {
        public ShowDigitalSignatureOptions()
            : base(false)
        {
        }
    }

    /// <summary>
    /// Software rendering is off by default; HardwareDecodingSettings next takes its defaults from
    /// its own serializable type.
    /// </summary>
    internal class ForceSoftwareRendering : ApplicationSetting<bool>, Media.Video.IForceSoftwareRenderingSetting
    {
        public ForceSoftwareRendering()
            : base(false)
        {
        }
    }

    internal class HardwareDecodingSettings
        : ApplicationSetting<Media.Video.HardwareDecodingSerializable>, Media.Video.IHardwareDecodingSetting
    {
        public HardwareDecodingSettings()
            : base(new Media.Video.HardwareDecodingSerializable())
        {
        }
    }

    /// <summary>
    /// Starts true and, together with UpdateCheckPerformed, forms the writable state of the update
    /// check.
    /// </summary>
    internal class IsInitialUpdateCheck : ApplicationSetting<bool>, IIsInitialUpdateCheckSettings
    {
        public IsInitialUpdateCheck()
            : base(true)
        {
        }
    }

    /// <summary>
    /// DateTime.MinValue as the default means any real check time compares later than the stored
    /// value.
    /// </summary>
    internal class UpdateCheckPerformed : ApplicationSetting<DateTime>, IUpdateCheckPerformedSetting
    {
        public UpdateCheckPerformed()
            : base(DateTime.MinValue)
        {
        }
    }

    internal class LightLevel : ApplicationSetting<int>, LiveView.Light.Private.ILightLevelSetting
    {
        public LightLevel()
            : base(90)
        {
        }
    }

    /// <summary>
    /// OAuth credentials are kept as an application-scope setting, starting from a new
    /// OAuthCredentials instance.
    /// </summary>
    internal class TokenCredentialsSetting
        : ApplicationSetting<SignIn.OAuth.OAuthCredentials>, SignIn.OAuth.ITokenCredentialsSetting
    {
        public TokenCredentialsSetting()
            : base(new SignIn.OAuth.OAuthCredentials())
        {
        }
    }

    internal class ShowSolmeBexInformationSetting
        : ApplicationSetting<bool>, SignIn.Private.IShowSolmeBexInformationSetting
    {
        public ShowSolmeBexInformationSetting()
            : base(true)
        {
        }
    }

    /// <summary>
    /// Opening the snapshot and export folders are separate flags, both true by default.
    /// </summary>
    internal class OpenSnapshotFolderSetting : ApplicationSetting<bool>, IOpenSnapshotFolderSetting
    {
        public OpenSnapshotFolderSetting()
            : base(true)
        {
        }
    }

    internal class OpenExportFolderSetting
        : ApplicationSetting<bool>, Recordings.Export.Private.RecordingExport.IOpenExportFolderSetting
    {
        public OpenExportFolderSetting()
            : base(true)
        {
        }
    }

    /// <summary>
    /// The default wraps a 15-minute TimeSpan in HighQualityTimeoutSerializable; the wrapper type
    /// is what gets stored, not the TimeSpan itself.
    /// </summary>
    internal class HighQualityTimeoutSetting
        : ApplicationSetting<LiveView.HighQualityTimeoutSerializable>, LiveView.IHighQualityTimeoutSetting
    {
        public HighQualityTimeoutSetting()
            : base(new LiveView.HighQualityTimeoutSerializable(TimeSpan.FromMinutes(15)))
        {
        }
    }

    #endregion

    /// <summary>
    /// Derives from UserSiteSetting, so it carries the IUserSiteSetting marker and its new
    /// PasswordSerializable default can be replaced through Value.
    /// </summary>
    internal class SitePassword
        : UserSiteSetting<Sites.Access.Password.Private.PasswordSerializable>,
            Sites.Access.Password.Private.IPasswordSetting
    {
        public SitePassword()
            : base(new Sites.Access.Password.Private.PasswordSerializable())
        {
        }
    }

    #pragma warning restore SA1402 // File may only contain a single class
}
