/*
 * Holds a pan and tilt pair, in degrees as the calculator produces them, set only through the
 * constructor.
 */
namespace Telvonex.Dewarp.Private
{
    using System.Windows;

    internal class PanTilt
    {
        public PanTilt(double pan, double tilt)
        {
            Pan = pan;
            Tilt = tilt;
        }
        
        public double Pan { get; private set; }
        public double Tilt { get; private set; }

        /// <summary>
        /// Pairs a zoom's target angles with the screen point it should stay under, which is the
        /// view centre when the zoom falls back.
        /// </summary>
        internal class ZoomPanTilt
        {
            public ZoomPanTilt(PanTilt panTilt, Point mousePoint)
            {
                PanTilt = panTilt;
                MousePoint = mousePoint;
            }

            public PanTilt PanTilt { get; private set; }
            public Point MousePoint { get; private set; }
        }
    }
}
