/*
 * Turns a motion detection window into a NameValueCollection of parameter names and values: one
 * collection adds a new window, the other updates an existing window by its numeric id. Every
 * number is formatted with the invariant culture, so the output does not depend on the current
 * thread's culture.
 */
using System.Collections.Specialized;
using System.Globalization;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class MotionDetectionRequestBuilder : IMotionDetectionRequestBuilder
    {
        /// <summary>
        /// Keys use the literal M group name rather than a numeric index, and this set includes
        /// WindowType, where IsExclude true maps to exclude and false maps to include.
        /// </summary>
        public NameValueCollection MakeAddMotionDetectionWindowParametersRequest(MotionDetectionWindow window)
        {
            return new NameValueCollection
            {
                {"Motion.M.History", window.History.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.ImageSource", window.ImageSource.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Name", window.Name},
                {"Motion.M.ObjectSize", window.ObjectSize.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Sensitivity", window.Sensitivity.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Top", window.Top.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Bottom", window.Bottom.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Right", window.Right.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.Left", window.Left.ToString(CultureInfo.InvariantCulture)},
                {"Motion.M.WindowType", window.IsExclude ? "exclude" : "include"}
            };
        }

        public NameValueCollection MakeSetMotionDetectionWindowRequest(MotionDetectionWindow motionDetectionWindow)
        {
            int id;
            // Id is a string, so a non-numeric value such as abc fails TryParse and is reported as
            // a VapixProtocolException carrying the raw id.
            if(!int.TryParse(motionDetectionWindow.Id, out id))
            {
                throw new VapixProtocolException(motionDetectionWindow.Id, null);
            }

            var nameValueCollection = new NameValueCollection();
            // Key names come from Motion.M for the parsed id. Unlike the add request, WindowType
            // is not written, so this request leaves the include or exclude type out.
            var _M = Motion.M(id);
            nameValueCollection.Add(_M.Name, motionDetectionWindow.Name);
            nameValueCollection.Add(_M.ObjectSize, motionDetectionWindow.ObjectSize.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.History, motionDetectionWindow.History.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.Sensitivity, motionDetectionWindow.Sensitivity.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.Left, motionDetectionWindow.Left.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.Right, motionDetectionWindow.Right.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.Top, motionDetectionWindow.Top.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.Bottom, motionDetectionWindow.Bottom.ToString(CultureInfo.InvariantCulture));
            nameValueCollection.Add(_M.ImageSource, motionDetectionWindow.ImageSource.ToString(CultureInfo.InvariantCulture));

            return nameValueCollection;
        }
    }
}
