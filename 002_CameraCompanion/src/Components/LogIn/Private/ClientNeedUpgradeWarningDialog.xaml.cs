namespace CameraCompanion.Components.LogIn.Private
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for ClientNeedUpgradeWarningDialog.xaml
	/// </summary>
	internal partial class ClientNeedUpgradeWarningDialog : Window
	{
		/// <summary>
		/// Window that LogInWarningDialogService shows when the client needs an upgrade.
		/// </summary>
		public ClientNeedUpgradeWarningDialog()
		{
			this.InitializeComponent();
		}
	}
}
