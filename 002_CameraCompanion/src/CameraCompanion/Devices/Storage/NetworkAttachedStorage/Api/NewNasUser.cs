/*
 * Input for creating or modifying a NAS user: name, password, quota in megabytes and the share
 * names to grant. JsonUtilities turns it into request parameters.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System.Collections.Generic;

    using Telvonex.Core.Contracts;

    public class NewNasUser
    {
        public NewNasUser(
            string userName, 
            string password,
            int quotaSizeMB,
            IEnumerable<string> shareNamesWithReadWriteAccess)
        {
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            
            this.UserName = userName;
            this.Password = password;
            this.QuotaSizeMB = quotaSizeMB;
            this.ShareNamesWithReadWriteAccess = shareNamesWithReadWriteAccess;
        }
        
        public string UserName { get; private set; }

        public string Password { get; private set; }

        public int QuotaSizeMB { get; private set; }

        public IEnumerable<string> ShareNamesWithReadWriteAccess { get; private set; }

        /// <summary>
        /// Static, so every user gets the same text; JsonUtilities sends it as the description
        /// field on both add and modify.
        /// </summary>
        public static string Description
        {
            get { return "Created by Contoso Camera Companion"; }
        }
    }
}
