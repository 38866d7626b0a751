/*
 * Exception for a chosen site name that collides with sites already present; it carries those
 * colliding sites so a caller can show or handle them.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable]
    public class ExistingSiteException : Exception
    {
        private readonly IEnumerable<Site> existingSites;

        public ExistingSiteException(IEnumerable<Site> existingSites)
            : base("The selected site name already exists.")
        {
            this.existingSites = existingSites;
        }

        public IEnumerable<Site> ExistingSites
        {
            get { return existingSites; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("ExistingSiteNames", ExistingSites);
        }
    }
}
