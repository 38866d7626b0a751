/*
 * Binds the customize page to the program's settings. Each value property reads its setting on
 * every get, and on set writes straight through, logs the change and raises notifications for the
 * property and for any message text built from it. The two folder pickers come from the provider;
 * each starts at its setting's value, and a property observer copies every later Path change back
 * into that setting. Hardware decoding is left to its own view model, and the contact information
 * dialog is resolved only when its command runs.
 */
using System;
using Telvonex.Core.Logging;
using Telvonex.UI.Controls.Browse;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Components.ContactInformation;
using CameraCompanion.Configuration.ContactInformation;
using CameraCompanion.Components.Configuration.Customize.Video.Private;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Export.DigitalSignature;
using CameraCompanion.Recordings.Export.Private;
using CameraCompanion.Recordings.Playback;
using global::Common.DependencyInjection;
using global::Common.Help;

namespace CameraCompanion.Components.Configuration.Customize
{
    /// <summary>
    /// The customize page of the configuration: the snapshot and recordings folders, the digital signature options, the
    /// playback jump and sequence speed, hardware decoding, and the contact information (added and edited in its dialog).
    /// </summary>
    internal class CustomizeControlViewModel : ViewModelBase, ICustomizeControlViewModel
    {
        /// <summary>
        /// The settings objects hold the page's values and the view model keeps no copy, so a
        /// property always reads the setting's current value.
        /// </summary>
        private readonly IShowDigitalSignatureOptions showDigitalSignatureOptions;
        private readonly IPlaybackJumpTimeSetting playbackJumpTimeSetting;
        private readonly ISequenceItemDurationSetting sequenceItemDurationSetting;
        /// <summary>
        /// The observers are kept in fields for the view model's lifetime, together with the
        /// handlers that keep the folder settings in step with the pickers.
        /// </summary>
        private readonly PropertyObserver<IFolderBrowserControlViewModel> snapshotDirectoryObserver;
        private readonly PropertyObserver<IFolderBrowserControlViewModel> recordingsDirectoryObserver;

        public CustomizeControlViewModel(
            ISnapshotDirectorySetting snapshotDirectorySetting,
            IRecordingsDirectorySetting recordingsDirectorySetting,
            IShowDigitalSignatureOptions showDigitalSignatureOptions,
            IPlaybackJumpTimeSetting playbackJumpTimeSetting,
            ISequenceItemDurationSetting sequenceItemDurationSetting,
            Func<IFolderBrowserControlViewModel> folderBrowserControlViewModelProvider,
            HardwareDecodingViewModel hardwareDecodingViewModel)
        {
            this.showDigitalSignatureOptions = showDigitalSignatureOptions;
            this.playbackJumpTimeSetting = playbackJumpTimeSetting;
            this.sequenceItemDurationSetting = sequenceItemDurationSetting;
            HardwareDecodingViewModel = hardwareDecodingViewModel;
            // The view service and the dialog's view model are taken when the dialog opens: a process without WPF (the
            // tests) cannot make them.
            EditContactInformationCommand = new RelayCommand(() => ServiceResolver.Resolve<IViewService>()
                .ShowDialog<AddEditContactInformationDialog>(this, ServiceResolver.Resolve<IAddEditContactInformationViewModel>()));

            SnapshotDirectoryViewModel = folderBrowserControlViewModelProvider();
            // The starting Path is set before any handler is registered, so setting it cannot
            // trigger the write-back below.
            SnapshotDirectoryViewModel.Path = snapshotDirectorySetting.Value;
            SnapshotDirectoryViewModel.BrowserDescription = Resources.CustomizeControlViewModel_SnapshotFolderDescription;
            snapshotDirectoryObserver = new PropertyObserver<IFolderBrowserControlViewModel>(SnapshotDirectoryViewModel);
            // Every later change of the picker's Path is logged and stored in the setting as
            // given; nothing checks the path here.
            snapshotDirectoryObserver.RegisterHandler(source => source.Path, source =>
            {
                Log.Info("ControlEvent - Snapshot directory changed to {0}", source.Path);
                snapshotDirectorySetting.Value = source.Path;
            });

            // Same pattern as the snapshot folder, with its own picker, setting and dialog
            // description.
            RecordingsDirectoryViewModel = folderBrowserControlViewModelProvider();
            RecordingsDirectoryViewModel.Path = recordingsDirectorySetting.Value;
            RecordingsDirectoryViewModel.BrowserDescription = Resources.CustomizeControlViewModel_ExportFolderDescription;
            recordingsDirectoryObserver = new PropertyObserver<IFolderBrowserControlViewModel>(RecordingsDirectoryViewModel);
            recordingsDirectoryObserver.RegisterHandler(source => source.Path, source =>
            {
                Log.Info("ControlEvent - Recordings directory changed to {0}", source.Path);
                recordingsDirectorySetting.Value = source.Path;
            });
        }

        public System.Windows.Input.ICommand EditContactInformationCommand { get; private set; }

        public string Title
        {
            get { return Resources.CustomizeControl_Title; }
        }

        public string ToolTip
        {
            get { return Resources.CustomizeControl_ToolTip; }
        }

        public HelpId HelpId
        {
            get { return HelpId.Customize; }
        }

        public bool ShowDigitalSignatureOptions
        {
            get { return showDigitalSignatureOptions.Value; }
            // The setting is written before the notification, so bindings that re-read the
            // property get the new value.
            set
            {
                Log.Info("ControlEvent - Show digital signature options set to {0}", value);
                showDigitalSignatureOptions.Value = value;
                OnPropertiesChanged(() => ShowDigitalSignatureOptions);
            }
        }

        public IFolderBrowserControlViewModel SnapshotDirectoryViewModel { get; private set; }

        public IFolderBrowserControlViewModel RecordingsDirectoryViewModel { get; private set; }

        public HardwareDecodingViewModel HardwareDecodingViewModel { get; private set; }

        public int PlaybackJumpTime
        {
            get { return playbackJumpTimeSetting.Value; }
            // The log counts this value in seconds. PlaybackJumpMessage is notified too because
            // its text is formatted from this value.
            set
            {
                Log.Info("ControlEvent - Playback jump time set to {0} s", value);
                playbackJumpTimeSetting.Value = value;
                OnPropertiesChanged(() => PlaybackJumpTime);
                OnPropertiesChanged(() => PlaybackJumpMessage);
            }
        }

        public int SequenceSpeed
        {
            get { return sequenceItemDurationSetting.Value; }
            // The value is the sequence item duration setting, stored as is; the message built
            // from it is refreshed along with it.
            set
            {
                Log.Info("ControlEvent - Sequence speed set to {0} s", value);
                sequenceItemDurationSetting.Value = value;
                OnPropertiesChanged(() => SequenceSpeed);
                OnPropertiesChanged(() => SequenceSpeedMessage);
            }
        }

        public string PlaybackJumpMessage
        {
            // Formatted from the current setting on each read, so the message needs no storage of
            // its own.
            get { return Resources.CustomizeControlViewModel_PlaybackJump.FormatUI(PlaybackJumpTime); }
        }

        public string SequenceSpeedMessage
        {
            get { return Resources.CustomizeControlViewModel_SequenceSpeed.FormatUI(SequenceSpeed); }
        }

        public override string ToString()
        {
            // Anything that shows the page as a string gets its localized title.
            return Title;
        }
    }
}
