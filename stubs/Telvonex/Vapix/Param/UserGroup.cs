// Stand-in for the maker's library Telvonex.Vapix: the user group whose param.cgi a parameter request goes to.
namespace Telvonex.Vapix.Param
{
    public enum UserGroup
    {
        /// <summary>The device's param.cgi for any user; reading needs a viewer, changing an admin.</summary>
        Unknown,

        /// <summary>The viewers' param.cgi (view/param.cgi), which any user of the device may read.</summary>
        ViewerGroup
    }
}
