using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
namespace Common.Settings.Private
{

    internal class SettingsSerializer : ISettingsSerializer
    {
        private readonly XmlSerializerNamespaces nameSpace;

        public SettingsSerializer()
        {
            this.nameSpace = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps xmlns:xsi and xmlns:xsd
            // attributes off the serialized root.
            this.nameSpace.Add(string.Empty, string.Empty);
        }

        /// <summary>
        /// Deserialize from XML value to type specified by generic type. Does XML deserialization with XmlSerializer.
        /// </summary>
        /// <typeparam name="T">
        /// The type to deserialize to 
        /// </typeparam>
        /// <param name="xmlValue">
        /// The XML value to deserialize
        /// </param>
        /// <returns>
        /// Deserialized XML
        /// </returns>
        public T Deserialize<T>(string xmlValue)
        {
            // Null input gives default(T): null for reference types, 0 for int.
            if (xmlValue == null)
            {
                return default(T);
            }

            try
            {
                using (var reader = new StringReader(xmlValue))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as InvalidCastException, the type
                // SettingsRepository.ReadSetting catches to fall back to the default value.
                throw new InvalidCastException(@"Failed to xml deserialize to the type: " + typeof(T) + @", xml: " + xmlValue, ex);
            }
        }

        /// <summary>
        /// Serializes value of generic type to XML valu basted type. Does XML serialization with XmlSerializer.
        /// </summary>
        /// <typeparam name="T">
        /// The type to serialize 
        /// </typeparam>
        /// <param name="settingsName">
        /// The settings name 
        /// </param>
        /// <param name="value">
        /// The value to serialize 
        /// </param>
        /// <returns>
        /// Serialized object
        /// </returns>
        public string Serialize<T>(string settingsName, T value)
        {
            try
            {
                var builder = new StringBuilder();
                // StringWriter reports UTF-16, so the generated declaration says utf-16. Invariant
                // culture keeps the formatting independent of the machine.
                using (var writer = new StringWriter(builder, CultureInfo.InvariantCulture))
                {
                    var xmlSerializer = new XmlSerializer(typeof(T));
                    xmlSerializer.Serialize(writer, value, this.nameSpace);
                }

                return builder.ToString();
            }
            catch (Exception ex)
            {
                // Wrapped as InvalidCastException so WriteSetting callers need to catch only one
                // type.
                throw new InvalidCastException(@"Failed to xml serialize to type for setting: " + settingsName + @", type: " + typeof(T), ex);
            }
        }
    }
}
