/*
 * Gets the available graphics cards asynchronously as a sequence of GraphicsCard values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards
{
    internal interface IGraphicsCardService
    {
        Task<IEnumerable<GraphicsCard>> GetGraphicsCardsAsync();
    }
}
