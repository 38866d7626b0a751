/*
 * View model for one graphics card in a selection list. It copies the card's adapter id and name
 * at construction, and its SelectCommand asks the hardware decoding service to decode on that
 * card. Name adds a recommended label from resources when the caller flagged the card as first and
 * the card is Intel or Nvidia. IsSelected is stored through the base class, and the command does
 * not change it.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;
using System;
using System.Windows.Input;

namespace CameraCompanion.Components.Configuration.Customize.Video.Private {
  class GraphicsCardViewModel : ViewModelBase {
    private readonly bool isFirstGraphicsCard;
    private readonly GraphicsCard graphicsCard;
    private readonly string name;

    public GraphicsCardViewModel(bool isFirstGraphicsCard, GraphicsCard graphicsCard, IHardwareDecodingService hardwareDecodingService) {
      Parameter.RequiresNotNull(graphicsCard, nameof(graphicsCard));
      Parameter.RequiresNotNull(hardwareDecodingService, nameof(hardwareDecodingService));

      this.isFirstGraphicsCard = isFirstGraphicsCard;
      this.graphicsCard = graphicsCard;
      this.Id = graphicsCard.AdapterId;
      this.name = graphicsCard.Name;
      this.SelectCommand = new RelayCommand(() => hardwareDecodingService.SetDecodingGraphicsCard(graphicsCard));
    }

    public uint Id { get; private set; }

    public string Name {
      get {
        if(!IsRecommended) {
          return name;
        } else {
          return Resources.HardwareDecoding_Recommended.FormatUI(name);
        }
      }
    }

    public bool IsSelected {
      get { return Get<bool>(); }
      set { Set(value); }
    }

    public ICommand SelectCommand { get; private set; }

    private bool IsRecommended {
      get { return isFirstGraphicsCard && (graphicsCard.IsIntel() || graphicsCard.IsNvidia()); }
    }
  }
}
