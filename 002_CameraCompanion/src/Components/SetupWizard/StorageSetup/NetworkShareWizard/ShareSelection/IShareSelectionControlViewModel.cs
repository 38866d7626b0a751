/*
 * Share selection page contract. It has async commands to list shares, act on a double-clicked
 * share and open a storage page, plus the chosen share name among the listed names and both
 * listing and test statuses. It also holds visibilities for an empty list, refresh, test progress
 * and validation, and whether selection is allowed.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareCredentials;
using System.Collections.Generic;
using System.Windows;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareSelection
{
    public interface IShareSelectionControlViewModel : INetworkShareWizardPage
    {
        RelayCommandAsync ListNetworkSharesCommand { get; }
        RelayCommandAsync DoubleClickNetworkShareCommand { get; }
        RelayCommandAsync OpenNetworkStoragePageCommand { get; }

        string NetworkShareName { get; set; }

        IEnumerable<string> NetworkShareNames { get; }

        ListSharesStatus ListShareStatus { get; set; }
        NetworkShareStatus ShareTestStatus { get; set; }

        Visibility NoSharesVisibility { get; }
        Visibility RefreshVisibility { get; }
        Visibility TestProgressVisibility { get; }
        Visibility ValidationTextVisibility { get; }

        string ShareTestStatusText { get; }

        bool CanSelect { get; }
    }
}
