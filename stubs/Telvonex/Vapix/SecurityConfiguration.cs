// Stand-in for the maker's library Telvonex.Vapix: process-wide security rules of the requests to devices.
namespace Telvonex.Vapix
{
    public static class SecurityConfiguration
    {
        /// <summary>
        /// When true, credentials are only sent with digest authentication, never in a basic authentication header.
        /// </summary>
        public static bool RequireDigestAuthentication { get; set; }
    }
}
