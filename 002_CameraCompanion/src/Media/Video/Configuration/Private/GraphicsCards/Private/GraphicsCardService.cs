/*
 * Lists graphics cards on a thread-pool thread, turning each video controller's index, name and
 * device id into a card; any failure yields an empty list after a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards.Private
{
    /// <summary>
    /// Lists the graphics cards of this computer, from its video controllers; a computer where they cannot be listed has none.
    /// </summary>
    internal class GraphicsCardService : IGraphicsCardService
    {
        private readonly IVideoControllerSearcher videoControllerSearcher;

        public GraphicsCardService(IVideoControllerSearcher videoControllerSearcher)
        {
            this.videoControllerSearcher = videoControllerSearcher;
        }

        public Task<IEnumerable<GraphicsCard>> GetGraphicsCardsAsync()
        {
            return Task.Run(() => ListGraphicsCards());
        }

        private IEnumerable<GraphicsCard> ListGraphicsCards()
        {
            try
            {
                // ToList runs the query inside the try, so a failure while enumerating the
                // controllers is caught here rather than by a later caller.
                return videoControllerSearcher.ListControllers()
                    .Select(controller => new GraphicsCard(controller.Index, controller.Name, controller.PnpDeviceId))
                    .ToList();
            }
            catch (Exception e)
            {
                // Only the message is logged, not the stack trace.
                Log.Warn("Could not list the graphics cards: {0}", e.Message);
                return Enumerable.Empty<GraphicsCard>();
            }
        }
    }
}
