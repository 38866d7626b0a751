/*
 * View model for a progress dialog. It hides help and shows the close button only while a cancel
 * action is set. Title, description, progress and indeterminate state are stored by name through
 * the base Get/Set. The cancel command runs CancelAction once and then disables itself.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.Progress.Private
{
	internal class ProgressDialogViewModel : ExtendedDialogViewModelBase, IProgressDialogViewModel
	{
		/// <summary>
		/// Set on the first cancel and never reset, so CanCancel stays false for the rest of this
		/// instance's life.
		/// </summary>
		private bool isCanceled;

		public ProgressDialogViewModel()
		{
			CancelCommand = new RelayCommand(Cancel, CanCancel);
		}

		public override Visibility HelpVisibility
		{
			get
			{
				return Visibility.Collapsed;
			}
		}

		public override Visibility CloseVisibility
		{
			get
			{
				// Follows CancelAction through IsCancelSupported, so a dialog created without a
				// cancel action has no close button.
				if (!IsCancelSupported)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return Get<ICommand>("CancelCommand");
			}
			private set
			{
				Set(value, "CancelCommand");
			}
		}

		public string Title
		{
			get
			{
				return Get<string>("Title");
			}
			set
			{
				Set(value, "Title");
			}
		}

		public string Description
		{
			get
			{
				return Get<string>("Description");
			}
			set
			{
				Set(value, "Description");
			}
		}

		public double ProgressValue
		{
			get
			{
				return Get<double>("ProgressValue");
			}
			set
			{
				Set(value, "ProgressValue");
			}
		}

		public bool IsIndeterminate
		{
			get
			{
				return Get<bool>("IsIndeterminate");
			}
			set
			{
				Set(value, "IsIndeterminate");
			}
		}

		public bool IsCancelSupported
		{
			get
			{
				// Derived rather than stored, so assigning CancelAction is enough to switch cancel
				// support on or off.
				return CancelAction != null;
			}
		}

		public Action CancelAction { get; set; }

		protected override void ShowHelp()
		{
			throw new NotSupportedException();
		}

		private void Cancel(object parameter)
		{
			Log.Info(message: "ControlEvent - Cancel clicked.");
			// Set before CancelAction runs so CanCancel reports false from here on. CancelAction
			// is invoked without a null check and relies on CanCancel having gated the command.
			isCanceled = true;
			CancelAction();
		}

		private bool CanCancel(object parameter)
		{
			return CancelAction != null && !isCanceled;
		}
	}
}
