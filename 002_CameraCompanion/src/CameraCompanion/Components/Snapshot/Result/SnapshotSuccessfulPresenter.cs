/*
 * Reports a successful snapshot by passing its path to the visualizer view model, which shows the
 * taken indication itself, so no dialog is shown here.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using System.Windows;

namespace CameraCompanion.Components.Snapshot.Result
{
    internal class SnapshotSuccessfulPresenter : ISnapshotResultPresenter
    {
        private readonly ISnapshotVisualizerViewModel viewModelBase;

        public SnapshotSuccessfulPresenter(ISnapshotVisualizerViewModel viewModelBase)
        {
            this.viewModelBase = viewModelBase;
        }

        public void ShowResult(string snapshotPath)
        {
            viewModelBase.ShowSnapshotTakenIndication(snapshotPath);
        }
    }
}
