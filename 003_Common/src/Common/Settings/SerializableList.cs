using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace Common.Settings
{

    /// <summary>
    /// Serializable list, since List does not get serialized by XmlSerializer
    /// </summary>
    /// <typeparam name="T">
    /// The type of the items in the list
    /// </typeparam>
    [Serializable]
    [XmlRoot("List")]
    public class SerializableList<T>
    {
        /// <summary>
        /// XmlSerializer requires a public parameterless constructor.
        /// </summary>
        public SerializableList()
        {
            this.List = new List<T>();
        }

        /// <summary>
        /// The items are copied into a new list; a null collection throws ArgumentNullException.
        /// </summary>
        public SerializableList(IEnumerable<T> collection)
        {
            this.List = new List<T>(collection);
        }

        /// <summary>
        /// The list it self
        /// </summary>
        [XmlArray("Items")]
        public List<T> List { get; set; }
    }
}
