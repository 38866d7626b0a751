/*
 * Builds the removal chain from the options, using injected factories that each wrap an existing
 * operation in one extra step. At most one extra step is ever added.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Storage.NetworkAttachedStorage;

    internal class RemoveOperationDecorator : IRemoveOperationDecorator
    {
        /// <summary>
        /// Factories supplied at construction. Each takes the operation to wrap and returns the
        /// decorated one.
        /// </summary>
        private readonly Func<IRemoveCameraOperation, IRecordingsStopper> decorateWithRecordingsStopper;
        private readonly Func<IRemoveCameraOperation, CameraNasInfo, IRecordingsRemover> decorateWithRecordingsRemover;

        public RemoveOperationDecorator(Func<IRemoveCameraOperation, IRecordingsStopper> decorateWithRecordingsStopper, Func<IRemoveCameraOperation, CameraNasInfo, IRecordingsRemover> decorateWithRecordingsRemover)
        {
            this.decorateWithRecordingsStopper = decorateWithRecordingsStopper;
            this.decorateWithRecordingsRemover = decorateWithRecordingsRemover;
        }

        public IRemoveCameraOperation DecorateWithSpecifiedOptions(IRemoveCameraOperation removeCameraOperation, RemoveCameraOptions removeCameraOptions)
        {
            var decoratedRemoveOperation = removeCameraOperation;

            // Removing previous recordings takes precedence. With both flags true, only the
            // recordings remover is applied and the stopper is not. Options (false, true) give a
            // remover; (true, false) give a stopper; (false, false) return the input unchanged.
            if (removeCameraOptions.RemovePreviousRecordings)
            {
                decoratedRemoveOperation = this.decorateWithRecordingsRemover(decoratedRemoveOperation, removeCameraOptions.CameraNasInfo);
            }
            else if (removeCameraOptions.IsStoppingRecordings)
            {
                decoratedRemoveOperation = this.decorateWithRecordingsStopper(decoratedRemoveOperation);
            }

            return decoratedRemoveOperation;
        }
    }
}
