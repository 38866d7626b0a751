/*
 * Chooses how the outcome of a snapshot is shown. A failure always gets the message-box presenter.
 * A success gets the folder presenter when the open-snapshot-folder setting is true, and otherwise
 * the presenter that shows an indication on the visualizer view model. Every presenter comes from
 * an injected factory delegate called at request time, so nothing is cached here.
 */
using System;
using Telvonex.UI.Mvvm;
using Common.Settings;
using CameraCompanion.Components.Snapshot.Result;

namespace CameraCompanion.Cameras.Snapshot.Result
{
    class SnapshotResultService : ISnapshotResultService
    {
        private readonly Func<IViewModelBase, SnapshotFailedPresenter> snapshotFailedProvider;
        private readonly Func<SnapshotFolderPresenter> snapshotFolderProvider;
        private readonly IOpenSnapshotFolderSetting openSnapshotFolderSetting;
        private readonly Func<ISnapshotVisualizerViewModel, SnapshotSuccessfulPresenter> snapshotSuccessfulProvider;

        public SnapshotResultService(Func<ISnapshotVisualizerViewModel, SnapshotSuccessfulPresenter> snapshotSuccessfulProvider,
            Func<IViewModelBase, SnapshotFailedPresenter> snapshotFailedProvider,
            Func<SnapshotFolderPresenter> snapshotFolderProvider,
            IOpenSnapshotFolderSetting openSnapshotFolderSetting)
        {
            this.snapshotSuccessfulProvider = snapshotSuccessfulProvider;
            this.snapshotFailedProvider = snapshotFailedProvider;
            this.snapshotFolderProvider = snapshotFolderProvider;
            this.openSnapshotFolderSetting = openSnapshotFolderSetting;
        }

        public ISnapshotResultPresenter GetPresenter(ISnapshotVisualizerViewModel viewModel, bool isSuccessfullyTaken)
        {
            if (isSuccessfullyTaken)
            {
                return GetSuccessfullyTakenPresenter(viewModel);
            }

            // The visualizer view model doubles as the host that owns the failure message box.
            return snapshotFailedProvider(viewModel);
        }

        private ISnapshotResultPresenter GetSuccessfullyTakenPresenter(ISnapshotVisualizerViewModel viewModel)
        {
            if (ShouldOpenSnapshotFolder())
            {
                // When the folder setting is on, the folder presenter replaces the in-view
                // indication rather than adding to it.
                return snapshotFolderProvider();
            }

            return snapshotSuccessfulProvider(viewModel);
        }

        private bool ShouldOpenSnapshotFolder()
        {
            // Read on every call, so a change to the setting applies to the next snapshot without
            // rebuilding this service.
            return openSnapshotFolderSetting.Value;
        }
    }
}
