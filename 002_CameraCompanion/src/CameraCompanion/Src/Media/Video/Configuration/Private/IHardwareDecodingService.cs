/*
 * Exposes hardware decoding settings: an enabled switch that can be read and written, and a
 * read-only support flag. It also provides graphics card view models fetched asynchronously, and a
 * call that picks the card used for decoding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;

namespace CameraCompanion.Media.Video.Configuration.Private
{
    internal interface IHardwareDecodingService
    {
        bool IsHardwareDecodingEnabled { get; set; }
        bool IsHardwareDecodingSupported { get; }

        Task<IEnumerable<GraphicsCardViewModel>> GetGraphicsCardViewModelsAsync();
        void SetDecodingGraphicsCard(GraphicsCard graphicsCard);
    }
}
