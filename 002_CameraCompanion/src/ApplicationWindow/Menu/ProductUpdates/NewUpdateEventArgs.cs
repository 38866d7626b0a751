/*
 * Event data carrying one flag that tells whether the reported update was initiated by the user.
 */
namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    using System;

    public class NewUpdateEventArgs : EventArgs
    {
        public NewUpdateEventArgs(bool isUpdateInitiatedByUser)
        {
            this.IsUpdateInitiatedByUser = isUpdateInitiatedByUser;
        }

        public bool IsUpdateInitiatedByUser { get; private set; }
    }
}
