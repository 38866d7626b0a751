namespace CameraCompanion.Media.Status.Private
{
	using Telvonex.UI.Mvvm;

	/// <summary>
	///     Base class for the <see cref="PlaybackStatusControlViewModel" /> used as binding source of the
	///     <see cref="StatusControlBase" /> layout.
	/// </summary>
	internal class StatusControlViewModelBase : ViewModelBase
	{
		#region Public Properties

		/// <summary>
		///     Gets a value indicating whether this instance is waiting for new updates.
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				return Get<bool>();
			}

			// Only derived view models change this. The UI binds to it to show progress.
			protected set
			{
				Set(value);
			}
		}

		/// <summary>
		///     Gets the status to show in the UI.
		/// </summary>
		public CameraStatusBase Status
		{
			get
			{
				return Get<CameraStatusBase>();
			}

			// Only derived view models change this. Each report replaces the whole status object.
			protected set
			{
				Set(value);
			}
		}
		#endregion
	}
}
