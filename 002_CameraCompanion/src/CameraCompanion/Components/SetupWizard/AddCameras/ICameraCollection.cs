using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Overlay interface on a collection, used primarily with ViewModels
    /// </summary>
    public interface ICameraCollection : IList<IItemViewModel>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when selected item is changed.
        /// </summary>
        event EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged;

        /// <summary>
        /// Replaces item in collection with another, preserving its position in collection
        /// </summary>
        /// <param name="oldItem">The item to be replaced</param>
        /// <param name="newItem">The item to replace it with</param>
        void Replace(IItemViewModel oldItem, IItemViewModel newItem);

        /// <summary>
        /// Inserts into list at index that has some meaning to our thinking because the list is aggregating camera items 
        /// and items that are builded from other sources.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="isManuallyAdded">Indicates whether it is manually added from server list.</param>
        void InsertAtAppropriateIndex(IItemViewModel item, bool isManuallyAdded);

        /// <summary>
        /// Gets a camera item view model that match on address and port
        /// </summary>
        /// <param name="address">Address</param>
        /// <param name="port">Port</param>
        /// <returns> The <see cref="ICameraItemViewModel"/>if there is a match otherwise <see langword="null"/></returns>
        ICameraItemViewModel FindCameraItem(string address, int port);

        /// <summary>
        /// Gets a camera item view model that match on serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="videoSourceIndex">Index of the video source.</param>
        /// <returns>The <see cref="ICameraItemViewModel"/> if there is a match otherwise <see langword="null"/></returns>
        ICameraItemViewModel FindCamera(string serialNumber, int videoSourceIndex);

        /// <summary>
        /// Finds a password item view model that match on address and port.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="port">The port.</param>
        /// <returns>The <see cref="IPasswordItemViewModel"/> if there is a match otherwise <see langword="null"/></returns>
        IPasswordItemViewModel FindPasswordItem(string address, int port);

        /// <summary>
        /// Gets the invalid item view model that match on address and port
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="port">The port.</param>
        /// <returns>The <see cref="IInvalidItemViewModel"/> if there is a match otherwise <see langword="null"/></returns>
        IInvalidItemViewModel FindInvalidItem(string address, int port);

        /// <summary>
        /// Gets the item view model that match on address and port
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="port">The port.</param>
        /// <returns>The <see cref="IDiscoveredItemViewModel"/> if there is a match otherwise <see langword="null"/></returns>
        IDiscoveredItemViewModel FindDiscoveredItem(string address, int port);
        /// <summary>
        /// Finds the discovered internet item.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>The discovered item view model or null if it is not found.</returns>
        IDiscoveredItemViewModel FindDiscoveredInternetItem(InternetCameraInfo info);

        /// <summary>
        /// Finds the invalid internet camera item view model that match on serial number.
        /// </summary>
        /// <param name="serialNumber">The info.</param>
        /// <returns>The discovered item view model or null if it is not found.</returns>
        IInvalidItemViewModel FindInvalidInternetItem(string serialNumber);

        /// <summary>
        /// Gets the camera items.
        /// </summary>
        /// <returns>IEnumerable of ICameraItemViewModel</returns>
        IEnumerable<ICameraItemViewModel> GetCameraItems();

        /// <summary>
        /// Gets the password items.
        /// </summary>
        /// <returns>IEnumerable of IPasswordItemViewModel</returns>
        IEnumerable<IPasswordItemViewModel> GetPasswordItems();

        /// <summary>
        /// Gets the invalid items.
        /// </summary>
        /// <returns>IEnumerable of IInvalidItemViewModel</returns>
        IEnumerable<IInvalidItemViewModel> GetInvalidItems();

        /// <summary>
        /// Gets the discovered items.
        /// </summary>
        /// <returns>IEnumerable of IDiscoveredItemViewModel</returns>
        IEnumerable<IDiscoveredItemViewModel> GetDiscoveredItems();

        /// <summary>
        /// Filter that shows camera when the filter text matches the string in the filter, After when the search string is changed in Camera List
        /// </summary>
        void FilterOn(string filterText);
    }
}
