// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Unil): a device's user account with the web services.
namespace Telvonex.Web.Unil
{
    public class UnilUser
    {
        public UnilUser(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; private set; }
    }
}
