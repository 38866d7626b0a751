/*
 * Holds the mixed item view models shown in the add-camera list (cameras, password prompts,
 * invalid entries, discovered devices) in one selectable collection. Typed views are produced by
 * filtering on interface type. Lookups match on serial number and video source, or on address and
 * port. New items are placed at the top or after matching entries depending on their origin. A
 * text filter shows or hides items by setting each item's FilterVisibility, and never removes
 * them. Selection changes are forwarded from the base collection's SelectionChanged event.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.DeviceConnection;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Observable collection for all camera items types showed in "Add Camera" window.
    /// Keeps track of different item types and its properties.
    /// </summary>
    internal class CameraCollection : ConcurrentSelectableCollection<IItemViewModel>, ICameraCollection
    {
        /// <summary>
        /// Adding or removing a handler here goes straight to the base SelectionChanged event, so
        /// subscribers get the same arguments, with the collection as sender.
        /// </summary>
        public event System.EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged
        {
            add
            {
                SelectionChanged += value;
            }

            remove
            {
                SelectionChanged -= value;
            }
        }

        /// <summary>
        /// Items with internet camera info, or items the user added by hand, go through
        /// InsertAfterFirstItem. All others go through AddAfter, keyed on SerialNumber.
        /// </summary>
        public void InsertAtAppropriateIndex(IItemViewModel item, bool isManuallyAdded)
        {
            // Internet cameras or manually added items should always go on top of the list.
            if (item.InternetCameraInfo != null || isManuallyAdded)
            {
                this.InsertAfterFirstItem(item);
            }
            else
            {
                this.AddAfter(item, c => c.SerialNumber);
            }
        }

        public ICameraItemViewModel FindCamera(string serialNumber, int videoSourceIndex)
        {
            // Both the serial number and the video source index must match, so one device with
            // several video sources gives separate entries (for example, index 0 and index 1).
            // Returns null when nothing matches.
            return this.GetCameraItems().FirstOrDefault(
                c => c.SerialNumber == serialNumber && c.VideoSourceIndex == videoSourceIndex);
        }

        public ICameraItemViewModel FindCameraItem(string address, int port)
        {
            // The address is compared with ordinary string equality, which is case-sensitive.
            // Returns null when no camera item has that address and port.
            return this.GetCameraItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IPasswordItemViewModel FindPasswordItem(string address, int port)
        {
            return this.GetPasswordItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IInvalidItemViewModel FindInvalidItem(string address, int port)
        {
            return this.GetInvalidItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IDiscoveredItemViewModel FindDiscoveredItem(string address, int port)
        {
            return this.GetDiscoveredItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IDiscoveredItemViewModel FindDiscoveredInternetItem(InternetCameraInfo info)
        {
            // Items without internet camera info are skipped, and both serial number and video
            // source index must match; info itself must not be null once any item has internet
            // info.
            return this.GetDiscoveredItems().FirstOrDefault(
                c => c.InternetCameraInfo != null &&
                c.InternetCameraInfo.SerialNumber == info.SerialNumber &&
                c.InternetCameraInfo.VideoSourceIndex == info.VideoSourceIndex);
        }

        public IInvalidItemViewModel FindInvalidInternetItem(string serialNumber)
        {
            // Unlike the discovered-item lookup, this one matches on serial number only, so it
            // returns the first invalid item for any video source of that device.
            return this.GetInvalidItems().FirstOrDefault(
                c => c.InternetCameraInfo != null && c.InternetCameraInfo.SerialNumber == serialNumber);
        }

        public IEnumerable<ICameraItemViewModel> GetCameraItems()
        {
            // OfType filters lazily, so each enumeration rescans the whole collection and reflects
            // items added since the call.
            return this.OfType<ICameraItemViewModel>();
        }

        public IEnumerable<IPasswordItemViewModel> GetPasswordItems()
        {
            return this.OfType<IPasswordItemViewModel>();
        }

        public IEnumerable<IInvalidItemViewModel> GetInvalidItems()
        {
            return this.OfType<IInvalidItemViewModel>();
        }

        public IEnumerable<IDiscoveredItemViewModel> GetDiscoveredItems()
        {
            return this.OfType<IDiscoveredItemViewModel>();
        }

        public void FilterOn(string filterText)
        {
            // Every item is visited and its visibility updated in place; the collection's contents
            // and order do not change.
            foreach (IItemViewModel item in this)
            {
                FilterItem(filterText, item);
            }
        }

        private static void FilterItem(string filterText, IItemViewModel itemViewModel)
        {
            // A null, empty or whitespace-only filter makes every item visible.
            if (string.IsNullOrWhiteSpace(filterText))
            {
                itemViewModel.FilterVisibility = Visibility.Visible;
                return;
            }

            // Each item must implement IFilterable, or the cast throws. Its values are joined with
            // spaces, so the values "Cam", null and 5 give "Cam 5".
            string itemString = ObjectsToString(((IFilterable)itemViewModel).GetFilterableObjects());

            itemViewModel.FilterVisibility = ContainsSubstring(itemString, filterText)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool ContainsSubstring(string text, string keyword)
        {
            // An item with no filterable text never matches, so it is hidden under any non-blank
            // filter.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;

            // The match is case-insensitive under the invariant culture, so the filter "lobby"
            // matches "Front Lobby".
            return compareInfo.IndexOf(text, keyword, CompareOptions.IgnoreCase) != -1;
        }

        private static string ObjectsToString(IEnumerable<object> objects)
        {
            if (objects == null)
            {
                return string.Empty;
            }

            // Null values are dropped before joining, so they add neither text nor extra spaces.
            string[] stringArray = objects.Where(o => o != null).Select(o => o.ToString()).ToArray();

            return string.Join(" ", stringArray);
        }
    }
}
