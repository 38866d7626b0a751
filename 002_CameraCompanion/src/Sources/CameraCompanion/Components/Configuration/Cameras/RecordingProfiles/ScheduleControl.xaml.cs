using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
	/// <summary>
	/// Interaction logic for ScheduleControl.xaml
	/// </summary>
	public partial class ScheduleControl : UserControl
	{
		public ScheduleControl()
		{
			// Loads the XAML markup; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
