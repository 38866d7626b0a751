using System;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// This class represents a Tile for the parent view model
    /// </summary>
    internal class SelectableCameraViewModel : ViewModelBase, ISelectableCameraViewModel
    {
        private readonly Camera camera;
        private readonly ICommand selectCameraCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableCameraViewModel"/> class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        public SelectableCameraViewModel(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            selectCameraCommand = new RelayCommand(SelectCamera);
            this.camera = camera;
        }

        /// <summary>
        /// In this class the event is raised only on selection, and its arguments always carry
        /// Selected because IsSelected is read after being set to true.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        /// <summary>
        /// Gets the camera name.
        /// </summary>
        public string CameraName
        {
            get { return Camera.Name; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this camera is part of the full screen.
        /// </summary>
        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                // The event is raised on every assignment of true, including when the item is
                // already selected.
                Set(value);
                if (value)
                {
                    OnSelectableItemSelected();
                }
            }
        }

        /// <summary>
        /// Gets the select camera command.
        /// </summary>
        public ICommand SelectCameraCommand
        {
            get { return selectCameraCommand; }
        }

        /// <summary>
        /// Gets the camera.
        /// </summary>
        public Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// Called when this item is selected.
        /// </summary>
        protected virtual void OnSelectableItemSelected()
        {
            RaiseEvent(IsSelectedChanged);
        }

        private void RaiseEvent(EventHandler<SelectedStateChangedEventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, new SelectedStateChangedEventArgs(IsSelected ? SelectionAction.Selected : SelectionAction.Deselected));
            }
        }

        private void SelectCamera()
        {
            // The command only ever selects, never deselects, and it avoids raising the event
            // again for an item that is already selected.
            if (!IsSelected)
            {
                IsSelected = true;
            }
        }
    }
}
