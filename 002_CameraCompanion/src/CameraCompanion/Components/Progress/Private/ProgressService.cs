/*
 * Shows a progress dialog over a host view model while a task runs. Each entry point validates its
 * arguments and builds a dialog view model through the injected provider. It then attaches a
 * continuation that, on the UI thread, closes the dialog with DialogResultCommand and may show an
 * error box, and only then calls ShowDialog. The async overloads share a private core that feeds
 * progress notifications into the dialog while it is shown. The core completes its own result
 * source only after the dialog has been closed.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.Extensions;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace CameraCompanion.Components.Progress.Private
{
	internal class ProgressService : IProgressService
	{
		private readonly IViewService viewService;
		private readonly IDispatcherService dispatcherService;
		private readonly Func<IProgressDialogViewModel> progressViewModelProvider;

		public ProgressService(IViewService viewService, IDispatcherService dispatcherService, Func<IProgressDialogViewModel> progressViewModelProvider)
		{
			this.viewService = viewService;
			this.dispatcherService = dispatcherService;
			this.progressViewModelProvider = progressViewModelProvider;
		}

		public void ShowProgressDialog(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null)
		{
			Parameter.RequiresNotNull(hostViewModel, "hostViewModel");
			Parameter.RequiresNotNull(task, "task");
			Parameter.RequiresNotNullOrWhiteSpace(title, "title");
			Parameter.RequiresNotNullOrWhiteSpace(description, "description");

			// Always indeterminate with no cancel action, so the close button is hidden and the
			// cancel command stays disabled.
			IProgressDialogViewModel dialogViewModel = CreateProgressDialogViewModel(title, description, true, null);

			// ContinueWith runs on the default scheduler, which is why closing the dialog is
			// dispatched to the UI thread. Canceled and FailOnFaulted are chained onto the
			// continuation task, not onto the task itself.
			task.ContinueWith(delegate (Task t)
			{
				dispatcherService.DispatchOnUIThread(delegate
				{
					dialogViewModel.DialogResultCommand.Execute(true);
					// Only a faulted task triggers the message box here. errorMessage is passed
					// through even when it is null.
					if (t.IsFaulted)
					{
						ShowErrorMessage(hostViewModel, title, errorMessage);
					}
				});
			}).Canceled(delegate
			{
				Log.Info(message: "Task was canceled.");
			}).FailOnFaulted();
			viewService.ShowDialog<ProgressDialog>(hostViewModel, dialogViewModel);
		}

		public async Task ShowProgressDialogAsync(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
		{
			Parameter.RequiresNotNull(hostViewModel, "hostViewModel");
			Parameter.RequiresNotNull(task, "task");
			Parameter.RequiresNotNullOrWhiteSpace(title, "title");
			Parameter.RequiresNotNullOrWhiteSpace(description, "description");
			// TypedTaskFromTask gives the core a typed task, and the predicate treats every result
			// as success, so only a fault can produce the error box. The returned value is
			// discarded.
			await ShowProgressDialogAsync(hostViewModel, task.TypedTaskFromTask(), title, description, _ => true, errorMessage, progressNotifier, cancelAction);
		}

		public async Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
		{
			Parameter.RequiresNotNull(hostViewModel, "hostViewModel");
			Parameter.RequiresNotNull(task, "task");
			Parameter.RequiresNotNullOrWhiteSpace(title, "title");
			Parameter.RequiresNotNullOrWhiteSpace(description, "description");
			if (isResultSuccess == null)
			{
				// With no predicate, every completed result counts as success.
				isResultSuccess = _ => true;
			}
			await ShowProgressDialogAsync(hostViewModel, task, title, description, isResultSuccess, errorMessage, progressNotifier, cancelAction);
			// The core resolves only after the task has finished, so this await returns the task's
			// own result.
			return await task;
		}

		private async Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> task, string title, string description, Func<T, bool> isResultSuccess, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
		{
			// Completed only from the UI-thread continuation, after the dialog has been closed, so
			// the caller resumes only once the dialog is gone.
			TaskCompletionSource<T> resultTaskSource = new TaskCompletionSource<T>();

			// The dialog is indeterminate exactly when there is no progress notifier. For example,
			// passing a notifier gives a dialog with a progress value that starts at 0.
			IProgressDialogViewModel progressViewModel = CreateProgressDialogViewModel(title, description, progressNotifier == null, cancelAction);
			task.ContinueWith(delegate (Task<T> t)
			{
				dispatcherService.DispatchOnUIThread(delegate
				{
					progressViewModel.DialogResultCommand.Execute(true);
					// The error box needs both an error message and a task that was not canceled.
					if (errorMessage != null && !t.IsCanceled)
					{
						// IsFaulted is tested first, so t.Result is only read for a task that
						// completed normally and does not throw here.
						if (t.IsFaulted || !isResultSuccess(t.Result))
						{
							ShowErrorMessage(hostViewModel, title, errorMessage);
						}
					}
					resultTaskSource.TrySetOutcome(task);
				});
			}).FailOnFaulted();
			// The handler is registered before ShowDialog and removed once it returns, so progress
			// reaches this dialog only while it is shown.
			EventHandler<EventArgs<double>> handler = CreateHandlerAndRegisterForNewProgress(progressNotifier, progressViewModel);
			viewService.ShowDialog<ProgressDialog>(hostViewModel, progressViewModel);
			UnregisterForNewProgress(progressNotifier, handler);
			return await resultTaskSource.Task;
		}

		private void ShowErrorMessage(IViewModelBase hostViewModel, string title, string errorMessage)
		{
			viewService.ShowMessageBox(hostViewModel, errorMessage, title, MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		private IProgressDialogViewModel CreateProgressDialogViewModel(string title, string description, bool isIndeterminate, Action cancelAction)
		{
			// The provider is asked for a view model on every call, and all four settings are
			// written before the dialog is shown.
			IProgressDialogViewModel progressDialogViewModel = progressViewModelProvider();
			progressDialogViewModel.Title = title;
			progressDialogViewModel.Description = description;
			progressDialogViewModel.IsIndeterminate = isIndeterminate;
			progressDialogViewModel.CancelAction = cancelAction;
			return progressDialogViewModel;
		}

		private static EventHandler<EventArgs<double>> CreateHandlerAndRegisterForNewProgress(IProgressNotifier<double> progressNotifier, IProgressDialogViewModel dialogViewModel)
		{
			EventHandler<EventArgs<double>> eventHandler = delegate (object sender, EventArgs<double> eventArgs)
			{
				// ProgressValue is written on whatever thread raises NewProgress; nothing here
				// dispatches it.
				dialogViewModel.ProgressValue = eventArgs.Data;
			};
			// With a null notifier the handler is still created but never attached, and the
			// unregister step skips it too.
			if (progressNotifier != null)
			{
				progressNotifier.NewProgress += eventHandler;
			}
			return eventHandler;
		}

		private static void UnregisterForNewProgress(IProgressNotifier<double> progressNotifier, EventHandler<EventArgs<double>> handler)
		{
			if (progressNotifier != null)
			{
				progressNotifier.NewProgress -= handler;
			}
		}
	}
}
