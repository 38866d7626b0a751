/*
 * Carries a video transformation matrix as a sequence of doubles; the constructor stores the given
 * sequence without checking it.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Media.Streaming
{
    public class VideoInformation
    {
        public VideoInformation(IEnumerable<double> videoTransformationMatrix)
        {
            VideoTransformationMatrix = videoTransformationMatrix;
        }

        public IEnumerable<double> VideoTransformationMatrix { get; private set; }
    }
}
