/*
 * Public static class holding internal string pieces for building http URLs with a port, a path
 * and query parameters.
 */
namespace Common.Net
{
    public static class UrlConstants
    {
        internal const string HttpProtocolPrefix = @"http://";
        internal const string PortSeparator = ":";
        internal const string PathSeparator = @"/";
        internal const string ParameterPrefix = @"?";
        internal const string ParameterSeparator = @"&";
        internal const string ParameterValueSeparator = "=";
    }
}
