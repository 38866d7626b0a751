// Stand-in for the maker's library ValleRa (DirectShow dewarp filter): the filter's IDewarpingTransform, which keeps the
// values it is given and renders nothing. The interface is the COM interface the program embeds (same name and IID, in
// the same order), so that on Windows the program's cast of the video element's filter finds it (COM type equivalence).
using System.Runtime.InteropServices;

namespace ValleRa
{
    [TypeIdentifier]
    [Guid("C15B411B-AC23-46B7-B319-093CB3E158A9")]
    [ComImport]
    public interface IDewarpingTransform
    {
        double[] LensProfile { get; set; }

        int TiltOrientation { get; set; }

        double OutputFrameRate { get; set; }

        double Pan { get; set; }

        double Tilt { get; set; }

        double FieldOfView { get; set; }

        bool Bypass { get; set; }

        double EffectLevel { get; set; }

        void SetPTZPosition(double thePan, double theTilt, double theFieldOfView, bool isRelative);
    }

    public class DewarpingTransform : IDewarpingTransform
    {
        public double[] LensProfile { get; set; }

        public int TiltOrientation { get; set; }

        public double OutputFrameRate { get; set; }

        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double FieldOfView { get; set; }

        public bool Bypass { get; set; }

        public double EffectLevel { get; set; }

        public void SetPTZPosition(double thePan, double theTilt, double theFieldOfView, bool isRelative)
        {
            Pan = isRelative ? Pan + thePan : thePan;
            Tilt = isRelative ? Tilt + theTilt : theTilt;
            FieldOfView = isRelative ? FieldOfView + theFieldOfView : theFieldOfView;
        }
    }
}
