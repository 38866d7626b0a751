using System;
using System.Threading.Tasks;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Progress
{
    /// <summary>
    /// Provides progress dialogs
    /// </summary>
    public interface IProgressService
    {
        /// <summary>
        /// Shows a progress dialog associated with given task.
        /// </summary>
        /// <typeparam name="T">The type under the task.</typeparam>
        /// <param name="hostViewModel">The host view model.</param>
        /// <param name="task">The task.</param>
        /// <param name="title">The progress title.</param>
        /// <param name="description">The progress description.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="isResultSuccess">The isResultSuccess callback.</param>
        /// <param name="progressNotifier">The progress notifier, null is progress is indeterminate.</param>
        /// <param name="cancelAction">The cancel action, no cancellation button if null.</param>
        /// <returns></returns>
        Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel,
            Task<T> task,
            string title,
            string description,
            string errorMessage = null,
            Func<T, bool> isResultSuccess = null,
            IProgressNotifier<double> progressNotifier = null,
            Action cancelAction = null);

        /// <summary>
        /// Shows a progress dialog associated with given task.
        /// </summary>
        /// <param name="hostViewModel">The host view model.</param>
        /// <param name="task">The task.</param>
        /// <param name="title">The progress title.</param>
        /// <param name="description">The progress description.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="progressNotifier">The progress notifier, null is progress is indeterminate.</param>
        /// <param name="cancelAction">The cancel action, no cancellation button if null.</param>
        /// <returns></returns>
        Task ShowProgressDialogAsync(IViewModelBase hostViewModel,
            Task task,
            string title,
            string description,
            string errorMessage = null,
            IProgressNotifier<double> progressNotifier = null,
            Action cancelAction = null);

        /// <summary>
        /// Shows error progress dialog. (This is general ShowProgressDialog, when we do not know which exception we can get from the task.)
        /// </summary>
        /// <param name="hostViewModel">The host view model.</param>
        /// <param name="task">The task.</param>
        /// <param name="title">The progress title.</param>
        /// <param name="description">The progress description.</param>
        /// <param name="errorMessage">The error message.</param>
        void ShowProgressDialog(IViewModelBase hostViewModel,
            Task task,
            string title,
            string description,
            string errorMessage = null);
    }
}
