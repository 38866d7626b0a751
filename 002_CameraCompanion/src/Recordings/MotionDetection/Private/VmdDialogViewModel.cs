/*
 * View model behind the modal VmdDialog. Its constructor builds a video control for the camera and
 * a configuration control chosen by the provider for the given configuration. The dialog's
 * configuration, overlay and remove-point command are all forwarded from that configuration
 * control. As a result, whatever the user edits is read back through VmdConfiguration after the
 * dialog closes. The help button picks its topic from the configuration control's interface.
 */
using Telvonex.UI;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using Common.Help;
using System;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// A configuration dialog, shown when configuring drawing
    /// of motion detection windows on a camera.
    /// </summary>
    internal class VmdDialogViewModel : ExtendedDialogViewModelBase, IVmdDialogViewModel
    {
        private readonly IHelpService helpService;

        /// <summary>
        /// Constructs a configuration dialog view model.
        /// </summary>
        public VmdDialogViewModel(
            VmdDialogViewModelParameters parameters,
            IHelpService helpService,
            Func<VideoControlViewModelParameters, IVmdVideoControlViewModel> cameraControlProvider,
            IVmdConfigControlViewModelProvider vmdConfigControlViewModelProvider)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            this.helpService = helpService;
            // The video control is created paused, at high quality, with its own overlays off. The
            // drawing overlay comes from the configuration control instead, through
            // OverlayControlViewModel.
            VmdVideoControlViewModel = cameraControlProvider(new VideoControlViewModelParameters(
                camera: parameters.Camera,
                quality: StreamProfileQuality.High,
                showCctvProfile: false,
                isPlaying: false,
                isClickableOverlayEnabled: false,
                isOverlayEnabled: false));
            // The provider picks the control from the configuration it receives.
            // VmdDialogDisplayerService later casts the VmdConfiguration property, which reads
            // from this control, back to the configuration type it passed in.
            VmdConfigControlViewModel = vmdConfigControlViewModelProvider.Provide(parameters.VmdConfiguration);
        }

        public IVmdVideoControlViewModel VmdVideoControlViewModel { get; private set; }

        public IVmdConfigControlViewModel VmdConfigControlViewModel { get; private set; }

        public IViewModelBase OverlayControlViewModel
        {
            get { return VmdConfigControlViewModel.OverlayControlViewModel; }
        }

        /// <summary>
        /// Read by the dialog displayer after an accepted dialog to obtain the edited configuration
        /// that is written to the camera.
        /// </summary>
        public IVmdConfiguration VmdConfiguration
        {
            get { return VmdConfigControlViewModel.VmdConfiguration; }
        }

        public ICommand RemoveSelectedPointCommand
        {
            get { return VmdConfigControlViewModel.RemoveSelectedPointCommand; }
        }

        protected override void ShowHelp()
        {
            // VMD 3 is tested before VMD 2. A control implementing neither interface gets the
            // regular VMD help topic.
            HelpId id = VmdConfigControlViewModel is Vmd3.IVmd3ConfigControlViewModel 
                ? HelpId.VMD3Capable
                : VmdConfigControlViewModel is Vmd2.IVmd2ConfigControlViewModel 
                    ? HelpId.VMD2Capable
                    : HelpId.VMDCapable;
            Log.Info("ControlEvent - show help id: {0}", id);
            helpService.ShowHelp(this, id);
        }
    }
}
