/*
 * Lists the video controllers that are found, as a synchronous sequence of VideoController values.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards.Private
{
    internal interface IVideoControllerSearcher
    {
        IEnumerable<VideoController> ListControllers();
    }
}
