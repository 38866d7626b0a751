/*
 * Derives two things from a parameter collection: whether a device has multiple views, and its
 * source count, which may be absent.
 */
using System.Collections.Specialized;

namespace CameraCompanion.Devices.Parameters
{
    public interface IVapixParametersParser
    {
        bool IsMultipleViewDevice(NameValueCollection parameters);

        int? GetSourceCount(NameValueCollection parameters, bool isMultipleViewDevice);
    }
}
