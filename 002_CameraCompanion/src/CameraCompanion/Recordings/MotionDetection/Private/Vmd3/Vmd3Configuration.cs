/*
 * Immutable holder of VMD3 settings: a detection polygon, a sequence of exclude polygons, integer
 * object duration, width, height and traveled distance, and a visual confirmation flag. The
 * constructor rejects null areas but stores both area sequences by reference without copying them.
 */
using System.Collections.Generic;
using System.Drawing;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3Configuration : IVmdConfiguration
    {
        /// <summary>
        /// The integers are not range-checked here, and empty area sequences are accepted.
        /// </summary>
        public Vmd3Configuration(IEnumerable<PointF> detectionArea, IEnumerable<IEnumerable<PointF>> excludeAreas, int objectDuration, int objectWidth, int objectHeight, int traveledDistance, bool visualConfirmation)
        {
            Parameter.RequiresNotNull(detectionArea);
            Parameter.RequiresNotNull(excludeAreas);
            
            DetectionArea = detectionArea;
            ExcludeAreas = excludeAreas;
            ObjectDuration = objectDuration;
            ObjectWidth = objectWidth;
            ObjectHeight = objectHeight;
            TraveledDistance = traveledDistance;
            VisualConfirmation = visualConfirmation;
        }

        public IEnumerable<PointF> DetectionArea { get; private set; }

        public IEnumerable<IEnumerable<PointF>> ExcludeAreas { get; private set; }

        public int ObjectDuration { get; private set; }

        public int ObjectWidth { get; private set; }

        public int ObjectHeight { get; private set; }

        public int TraveledDistance { get; private set; }

        public bool VisualConfirmation { get; private set; }
    }
}
