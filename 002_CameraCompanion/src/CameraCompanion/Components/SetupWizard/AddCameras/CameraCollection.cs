/*
 * Keeps the wizard's mixed list of camera item view models and answers lookups, ordered inserts
 * and text filtering over it. The typed getters pick items by interface with OfType, and each Find
 * method returns the first match from one of them, or null when nothing matches. FilterOn sets
 * every item's FilterVisibility by joining the item's filterable objects into one string and
 * searching it for the filter text. SelectedItemChanged holds no handlers itself and passes each
 * subscription to the base SelectionChanged event.
 */
namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
    using CameraCompanion.Cameras.AddCameras;

    public class CameraCollection : ConcurrentSelectableCollection<IItemViewModel>, ICameraCollection
    {
        /// <summary>
        /// The explicit ICollection members pass calls on to the inherited Add and Remove, so
        /// callers using the interface get the same behaviour as direct calls.
        /// </summary>
        void ICollection<IItemViewModel>.Add(IItemViewModel item)
        {
            this.Add(item);
        }

        bool ICollection<IItemViewModel>.Remove(IItemViewModel item)
        {
            return this.Remove(item);
        }

        /// <summary>
        /// Handlers are attached to SelectionChanged, so removing one needs the same delegate
        /// instance that was added.
        /// </summary>
        public event EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged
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
        /// Internet cameras and manually added items go straight after the first item, while all
        /// others go to AddAfter with SerialNumber as the key.
        /// </summary>
        public void InsertAtAppropriateIndex(IItemViewModel item, bool isManuallyAdded)
        {
            if (item.InternetCameraInfo != null || isManuallyAdded)
            {
                InsertAfterFirstItem(item);
            }
            else
            {
                AddAfter(item, c => c.SerialNumber);
            }
        }

        /// <summary>
        /// Matching on both serial and video source index keeps apart the items of one device that
        /// has several video sources.
        /// </summary>
        public ICameraItemViewModel FindCamera(string serialNumber, int videoSourceIndex)
        {
            return
                GetCameraItems().FirstOrDefault(
                    c => c.SerialNumber == serialNumber && c.VideoSourceIndex == videoSourceIndex);
        }

        public ICameraItemViewModel FindCameraItem(string address, int port)
        {
            return GetCameraItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IPasswordItemViewModel FindPasswordItem(string address, int port)
        {
            return GetPasswordItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IInvalidItemViewModel FindInvalidItem(string address, int port)
        {
            return GetInvalidItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        public IDiscoveredItemViewModel FindDiscoveredItem(string address, int port)
        {
            return GetDiscoveredItems().FirstOrDefault(c => c.Address == address && c.Port == port);
        }

        /// <summary>
        /// Items without InternetCameraInfo are skipped before info is read, so info is
        /// dereferenced only when such an item exists.
        /// </summary>
        public IDiscoveredItemViewModel FindDiscoveredInternetItem(InternetCameraInfo info)
        {
            return
                GetDiscoveredItems().FirstOrDefault(
                    c =>
                        c.InternetCameraInfo != null && c.InternetCameraInfo.SerialNumber == info.SerialNumber &&
                        c.InternetCameraInfo.VideoSourceIndex == info.VideoSourceIndex);
        }

        /// <summary>
        /// Only the serial number is compared, so the first invalid item with that serial matches
        /// whatever its video source index.
        /// </summary>
        public IInvalidItemViewModel FindInvalidInternetItem(string serialNumber)
        {
            return
                GetInvalidItems().FirstOrDefault(
                    c => c.InternetCameraInfo != null && c.InternetCameraInfo.SerialNumber == serialNumber);
        }

        /// <summary>
        /// The result is lazy, so each enumeration reflects the collection's contents at that time,
        /// and an item implementing several item interfaces appears in each matching getter.
        /// </summary>
        public IEnumerable<ICameraItemViewModel> GetCameraItems()
        {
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

        /// <summary>
        /// Empty or whitespace-only text makes every item visible again.
        /// </summary>
        public void FilterOn(string filterText)
        {
            foreach (var item in this)
            {
                FilterItem(filterText, item);
            }
        }

        private static void FilterItem(string filterText, IItemViewModel itemViewModel)
        {
            if (String.IsNullOrWhiteSpace(filterText))
            {
                itemViewModel.FilterVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // For filterable objects {"ACC123", null, 8080} the text is "ACC123 8080", so a
                // filter of "c12" keeps the item visible.
                string valueToFind = ObjectsToString(itemViewModel.GetFilterableObjects());
                itemViewModel.FilterVisibility = ContainsSubstring(valueToFind, filterText)
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }
        }

        private static bool ContainsSubstring(string text, string keyword)
        {
            // An item with no filterable text never matches and is collapsed while a filter is
            // active.
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }
            return System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(
                text, keyword, System.Globalization.CompareOptions.IgnoreCase) != -1;
        }

        private static string ObjectsToString(IEnumerable<object> objects)
        {
            // A null list becomes an empty string, which ContainsSubstring treats as no match.
            if (objects == null)
            {
                return String.Empty;
            }
            string[] values = objects.Where(o => o != null).Select(o => o.ToString()).ToArray();
            return String.Join(" ", values);
        }
    }
}
