/*
 * View model for the dialog that lists the cameras whose operation failed. It picks the warning
 * text and one element's visibility from a single flag, and it keeps help switched off. The
 * constructor rejects a null or empty camera list, so callers build it only after they find a
 * failure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Cameras;

namespace CameraCompanion.Components.Progress
{
    public class ErrorDialogViewModel : ExtendedDialogViewModelBase,
        IErrorDialogViewModel
    {
        private readonly IEnumerable<Camera> camerasWithError;
        private readonly bool allCamerasFailed;

        public ErrorDialogViewModel(IEnumerable<Camera> camerasWithError, bool allCamerasFailed = false)
        {
            Parameter.RequiresNotNull(camerasWithError);
            Parameter.Requires(camerasWithError.Any());

            this.camerasWithError = camerasWithError;
            this.allCamerasFailed = allCamerasFailed;
        }

        public IEnumerable<Camera> CamerasWithError
        {
            get { return camerasWithError; }
        }

        /// <summary>
        /// Visible when only some cameras failed and collapsed when all of them failed.
        /// </summary>
        public Visibility AllCamerasFailedVisibility
        {
            get { return allCamerasFailed == false ? Visibility.Visible : Visibility.Collapsed;}
        }

        public string WarningText
        {
            get 
            {
                return allCamerasFailed
                    ? Resources.ErrorDialogViewModel_AllCamerasFailed
                    : Resources.ErrorDialogViewModel_SomeCamerasFailed; 
            }
        }

        /// <summary>
        /// Help is always hidden, so the dialog offers no help action.
        /// </summary>
        public override Visibility HelpVisibility
        {
            get { return Visibility.Collapsed;  }
        }

        protected override void ShowHelp()
        {
            // Help is hidden, so this is not expected to run; calling it anyway throws.
            throw new System.NotSupportedException(); 
        }
    }
}
