/*
 * XML form of password settings, written under a PasswordProperties root with a SavePassword flag
 * and a Password element.
 */
namespace CameraCompanion.Sites.Access.Password.Private
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("PasswordProperties")]
    public class PasswordSerializable
    {
        /// <summary>
        /// Password starts as an empty string, so a freshly created instance never carries a null
        /// Password.
        /// </summary>
        public PasswordSerializable()
        {
            Password = string.Empty;
        }

        [XmlElement("SavePassword")]
        public bool SavePassword { get; set; }

        [XmlElement("Password")]
        public string Password { get; set; }
    }
}
