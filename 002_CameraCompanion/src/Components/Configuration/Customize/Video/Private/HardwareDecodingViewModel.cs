/*
 * Shows the hardware decoding settings by reading and writing the on/off switch straight through
 * the injected service instead of keeping its own copy. On load the graphics card list is cleared
 * and refilled from the service. A snapshot flag then records whether card selection applied at
 * that moment, and every property is announced again so bindings pick up the new list.
 */
namespace CameraCompanion.Components.Configuration.Customize.Video.Private
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Threading.Tasks;
	using System.Windows;

	using Telvonex.Core.Logging;
	using Telvonex.UI.Mvvm;

	/// <summary>
	/// ViewModel used to manage the <see cref="HardwareDecodingView"/>.
	/// </summary>
	internal class HardwareDecodingViewModel : ViewModelBase
	{
		private readonly IHardwareDecodingService hardwareDecodingService;

		public HardwareDecodingViewModel(IHardwareDecodingService hardwareDecodingService)
		{
			this.hardwareDecodingService = hardwareDecodingService;
			this.GraphicsCards = new ObservableCollection<GraphicsCardViewModel>();
		}

		public ObservableCollection<GraphicsCardViewModel> GraphicsCards { get; private set; }

		public bool IsUsingHardwareDecoding
		{
			get { return this.hardwareDecodingService.IsHardwareDecodingEnabled; }
			set
			{
				Log.Info("Control Event - Hardware decoding set to: {0}", value);
				this.hardwareDecodingService.IsHardwareDecodingEnabled = value;
				// Announces every property, not just this one, because card selection visibility
				// also depends on the switch.
				this.NotifyAllPropertiesChanged();
			}
		}

		public bool IsShowingCardSelectionWhenLoaded
		{
			get { return this.Get<bool>(); }
			private set { this.Set(value); }
		}

		public bool IsGraphicsCardSelectionVisible
		{
			// Needs at least two cards, since one or none leaves nothing to choose: enabled with 2
			// cards gives true, with 1 card false.
			get { return this.hardwareDecodingService.IsHardwareDecodingEnabled && this.GraphicsCards.Count > 1; }
		}

		public Visibility HardwareDecodingVisibility
		{
			get
			{
				return this.hardwareDecodingService.IsHardwareDecodingSupported
						   ? Visibility.Visible
						   : Visibility.Collapsed;
			}
		}

		public override async Task OnLoadedAsync()
		{
			this.GraphicsCards.Clear();
			IEnumerable<GraphicsCardViewModel> graphicsCardViewModels = await this.hardwareDecodingService.GetGraphicsCardViewModelsAsync();
			foreach (GraphicsCardViewModel graphicsCardViewModel in graphicsCardViewModels)
			{
				this.GraphicsCards.Add(graphicsCardViewModel);
			}

			this.IsShowingCardSelectionWhenLoaded = this.IsUsingHardwareDecoding && this.GraphicsCards.Count > 1;

			this.NotifyAllPropertiesChanged();
			await base.OnLoadedAsync();
		}
	}
}
