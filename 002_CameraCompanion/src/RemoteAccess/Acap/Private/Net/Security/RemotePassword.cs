/*
 * Holds a password and its salt, both required to be non-null. ToString joins them into a
 * query-style string such as "Password=p&Salt=s", which is sent to the ACAP as the payload of the
 * signature request.
 */
using Telvonex.Core.Contracts;
using System.Globalization;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal class RemotePassword
    {
        public RemotePassword(string password, string salt)
        {
            Parameter.RequiresNotNull(password, nameof(password));
            Parameter.RequiresNotNull(salt, nameof(salt));

            Password = password;
            Salt = salt;
        }

        public string Salt { get; private set; }

        public string Password { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Password={0}&Salt={1}", Password, Salt);
        }
    }
}
