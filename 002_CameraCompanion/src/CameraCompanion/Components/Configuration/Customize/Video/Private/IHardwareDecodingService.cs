using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;

namespace CameraCompanion.Components.Configuration.Customize.Video.Private
{
    /// <summary>
    /// The service for hardware video decoding settings. Graphics cards are listed asynchronously
    /// as GraphicsCardViewModel items. SetDecodingGraphicsCard takes a GraphicsCard instead, so
    /// callers pass the card itself and not its view model.
    /// </summary>
    internal interface IHardwareDecodingService
    {
        /// <summary>
        /// Gets or sets whether hardware decoding is enabled or not.
        /// </summary>
        bool IsHardwareDecodingEnabled { get; set; }

        /// <summary>
        /// Gets whether hardware decoding is supported by any graphics card or not.
        /// </summary>
        bool IsHardwareDecodingSupported { get; }

        /// <summary>
        /// Gets all graphics cards and placed them in x number of <see cref="GraphicsCardViewModel"/>s.
        /// </summary>
        /// <returns>A <see cref="Task{T}"/> containing <see cref="IEnumerable{T}"/> containing x number of <see cref="GraphicsCardViewModel"/>s.</returns>
        Task<IEnumerable<GraphicsCardViewModel>> GetGraphicsCardViewModelsAsync();

        /// <summary>
        /// Sets the graphics card to use the selected graphics card for hardware decoding.
        /// </summary>
        /// <param name="graphicsCard">The selected graphics card.</param>
        void SetDecodingGraphicsCard(GraphicsCard graphicsCard);
    }
}
