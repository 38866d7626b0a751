/*
 * Bundles a non-null host view model with a callback that returns the selected camera's
 * configuration view model. Both are checked in the constructor and fixed afterwards, and because
 * a callback is passed, the receiver can fetch the selection at the moment it needs it.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands
{
    internal class VideoOverlayParameters
    {
        public VideoOverlayParameters(IViewModelBase host, Func<ICameraConfigurationViewModel> selectedCameraProvider)
        {
            Parameter.RequiresNotNull(host, "host");
            Parameter.RequiresNotNull(selectedCameraProvider, "selectedCameraProvider");
            Host = host;
            SelectedCameraProvider = selectedCameraProvider;
        }

        public IViewModelBase Host { get; private set; }

        public Func<ICameraConfigurationViewModel> SelectedCameraProvider { get; private set; }
    }
}
