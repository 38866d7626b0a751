using System.Collections.Generic;
namespace Common.Help.Private
{

    /// <summary>
    /// The locations of the files for the help items.
    /// </summary>
    internal static class HelpIdFileNames
    {
        /// <summary>
        /// The Dictionary list of Html Help files
        /// </summary>
        internal static readonly IDictionary<HelpId, string> HelpListFiles = new Dictionary<HelpId, string>
        {
            { HelpId.AddCamerasPage, "add_cameras.html" },
            { HelpId.AddScheduleDialog, "add_schedule.html" },
            { HelpId.NetworkShareDialog, "add_share.html" },
            { HelpId.NetworkShareAutoControl, "automatic_storage_installation.html" },
            { HelpId.InitializeControl, "camera_companion.html" },
            { HelpId.CameraSettings, "configuration_camera_settings.html" },
            { HelpId.Customize, "configuration_customize.html" },
            { HelpId.ConfigurationWorkspace, "configuration_workspace.html" },
            { HelpId.ConnectCamerasPage, "connect_cameras.html" },
            { HelpId.ContactInformationDialog, "contact_information_dialog.html" },
            { HelpId.ContinuousProfileDialog, "continuous_profile.html" },
            { HelpId.CreateSitePage, "create_site.html" },
            { HelpId.DigitalSignatureDialog, "digital_signature_dialog.html" },
            { HelpId.AdminAccountDialog, "edit_admin_account_dialog.html" },
            { HelpId.EditGeneralInformationDialog, "edit_general.html" },
            { HelpId.EditStorageDialog, "edit_storage.html" },
            { HelpId.AccountDialog, "enable_edit_user_account_dialog.html" },
            { HelpId.EnterPassword, "enter_password.html" },
            { HelpId.SiteProtection, "enter_password.html" },
            { HelpId.FinishPage, "finish.html" },
            { HelpId.RemoteAccess, "remote_access.html" },
            { HelpId.GetStartedPage, "intro.html" },
            { HelpId.LiveViewWorkspace, "live_view_workspace.html" },
            { HelpId.LogIn, "login.html" },
            { HelpId.MotionProfileDialog, "motion_profile.html" },
            { HelpId.UserAccountDialog, "solmebex_sign_out.html" },
            { HelpId.ReadyToInstallPage, "ready_to_install.html" },
            { HelpId.PlaybackWorkspace, "recordings_workspace.html" },
            { HelpId.RemovePassword, "remove_password.html" },
            { HelpId.TiltOrientationPage, "set_tilt_orientation.html" },
            { HelpId.StorageSetupPage, "set_up_storage.html" },
            { HelpId.NetworkShareAddUsersControl, "share_assign_users.html" },
            { HelpId.NetworkShareCredentialsControl, "share_credentials.html" },
            { HelpId.NetworkShareDiscoveryDialog, "share_discovery.html" },
            { HelpId.NetworkShareSelectionControl, "share_selection.html" },
            { HelpId.NetworkShareUserInfoControl, "share_setup_storage.html" },
            { HelpId.RemoveCameraDialog, "remove_camera_dialog.html" },
            { HelpId.Site, "site_configuration.html" },
            { HelpId.StorageEstimate, "storage_estimate.html" },
            { HelpId.TakeSnapshotDialog, "take_snapshot_dialog.html" },
            { HelpId.TimeSettingsDialog, "time_settings_dialog.html" },
            { HelpId.Troubleshooting, "troubleshooting.html" },
            { HelpId.TroubleshootingRemoteAccess, "troubleshooting_remote_access.html" },
            { HelpId.TroubleshootingAddCameras, "troubleshooting_camera_discovery.html" },
            { HelpId.TroubleshootingStorage, "troubleshooting_storage.html" },
            { HelpId.UserAccountSignInDialog, "user_account_dialog.html" },
            { HelpId.SignIn, "user_account_dialog.html" },
            { HelpId.SolmeBexAccount, "user_account_dialog.html" },
            { HelpId.VideoOverlayDialog, "video_overlay.html" },
            { HelpId.VideoQualitySettings, "video_quality_settings.html" },
            { HelpId.VmdDialog, "vmd_config.html" },
            { HelpId.Vmd2Dialog, "vmd2_config.html" },
            { HelpId.Vmd3Dialog, "vmd3_config.html" },
            { HelpId.Overview, "live_view_workspace.html" },
            { HelpId.Recordings, "recordings_workspace.html" },
            { HelpId.Storage, "set_up_storage.html" },
            { HelpId.SitesConfiguration, "site_configuration.html" },
            { HelpId.CreateSiteWizard, "create_site.html" },
            { HelpId.AddCameraTroubleShooting, "troubleshooting_camera_discovery.html" },
            { HelpId.CameraSettingsDialog, "video_quality_settings.html" },
            { HelpId.GeneralSettings, "edit_general.html" },
            { HelpId.ContinuousProfileSetting, "continuous_profile.html" },
            { HelpId.MotionProfileSetting, "motion_profile.html" },
            { HelpId.AddEditScheduleDialog, "add_schedule.html" },
            { HelpId.NetworkShare_AddUsers, "share_assign_users.html" },
            { HelpId.ChangingNetworkAttachedStorageHelpUri, "add_share.html" },
            { HelpId.RecordingsSdCard, "edit_storage.html" },
            { HelpId.RecordingsTroubleshooting, "troubleshooting_storage.html" },
            { HelpId.VMDCapable, "vmd_config.html" },
            { HelpId.VMD2Capable, "vmd2_config.html" },
            { HelpId.VMD3Capable, "vmd3_config.html" },
        };
    }
}
