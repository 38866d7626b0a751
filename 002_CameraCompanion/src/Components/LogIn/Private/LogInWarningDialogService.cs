/*
 * Handles a remote access upgrade mismatch at log in by logging the user out and then telling them
 * why. A client upgrade need opens a dedicated dialog, a server upgrade need shows a message box,
 * and any other result fails an assertion. Both handled paths report the log in as unsuccessful.
 */
namespace CameraCompanion.Components.LogIn.Private
{
	using System;
	using System.Windows;

	using Telvonex.Core.Contracts;
	using Telvonex.UI.Mvvm;

	using Properties;

	using Services.Components.LogInLogOut;
	using Services.Components.RemoteAccess;
	using Services.Components.Sites;

	using Site = Services.Components.Sites.Site;

	internal class LogInWarningDialogService : ILogInWarningDialogService
	{
		private readonly ILogOutService logOutService;
		private readonly IViewService viewService;
		private readonly Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel;

		public LogInWarningDialogService(
			ILogOutService logOutService,
			IViewService viewService,
			Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel)
		{
			this.logOutService = logOutService;
			this.viewService = viewService;
			this.clientNeedUpgradeWarningViewModel = clientNeedUpgradeWarningViewModel;
		}

		public LogInResult ShowWarningDialog(
			ViewModelBase owner,
			RemoteAccessUpgradeResult installUpgradeRemoteAccessResult)
		{
			switch (installUpgradeRemoteAccessResult)
			{
				case RemoteAccessUpgradeResult.ClientNeedsUpgrade:
					// The log out comes before the dialog call, so it does not depend on when or
					// how the user closes the dialog.
					this.logOutService.LogOut(null);
					this.viewService.ShowDialog<ClientNeedUpgradeWarningDialog>(
						owner, 
						this.clientNeedUpgradeWarningViewModel());
					break;

				case RemoteAccessUpgradeResult.ServerNeedsUpgrade:
					this.logOutService.LogOut(null);
					this.viewService.ShowMessageBox(owner, Resources.LogInWarningDialogGoLocalText, Resources.LogInWarningDialogGoLocalTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					break;

				default:
					// Only the two upgrade results are expected here; any other value throws
					// instead of returning.
					throw Asserter.FailException("Invalid result: {0}", installUpgradeRemoteAccessResult);
			}

			return LogInResult.WasNotSuccessful;
		}
	}
}
