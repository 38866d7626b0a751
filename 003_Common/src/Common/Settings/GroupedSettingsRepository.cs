using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace Common.Settings
{

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    /// <summary>
    /// <para>A readable and writeable settings file that will be read on first use and be written on changed settings.</para>
    /// <para>The implementation is thread safe. But an application can lock the object for its own use by locking SyncRoot</para>
    /// <para>Wrapped in a AlwaysReadNewSettingsRepository or a AlwaysKeepSettingsRepository for lazy loading of data file.</para>
    /// </summary>
    public class GroupedSettingsRepository : SettingsRepository, IGroupedSettingsRepository
    {
        private const string Group = @"group";

        private const string Id = @"id";

        private const string Name = @"name";

        /// <summary>
        /// Guid.Empty means no current group, and CreateSettingsRootElement then adds nothing.
        /// </summary>
        private Guid currentGroupId;

        private string currentGroupName;

        #region constructors        

        public GroupedSettingsRepository(
            ISettingsFileHandler settingsFileHandler,
            ISettingsSerializer settingsSerializer,
            ISettingsUpgradeService settingsUpgradeService,
            ISettingsVersion settingsVersion,
            string currentSettingsGroupName,
            Guid currentSettingsGroupId)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            this.currentGroupId = currentSettingsGroupId;
            this.currentGroupName = currentSettingsGroupName;
        }

        #endregion

        #region methods 

        /// <summary>
        /// <para>Set the setting group to use for reading or writing settings. This will not automatically load new settings, you must call Load to reload settings from file.</para> 
        /// </summary>
        /// <param name="id">The group id </param>
        /// <param name="name">The group name</param>
        public void SetSettingsGroup(Guid id, string name)
        {
            // Both fields change under one lock, so code holding SyncRoot never sees the id of one
            // group with the name of another. Later lookups search the document already in memory
            // for the new id.
            lock (this.SyncRoot)
            {
                this.currentGroupId = id;
                this.currentGroupName = name;
            }
        }

        /// <summary>
        /// Renames a settings group
        /// </summary>
        /// <param name="id">the group id</param>
        /// <param name="newGroupName">the new group name</param>
        public void RenameSettingsGroup(Guid id, string newGroupName)
        {
            lock (this.SyncRoot)
            {
                if (this.SettingsDoc == null)
                {
                    this.Load();
                }

                // An unknown id leaves the document unchanged, but it is still saved below.
                var group = this.GetGroupElementById(id);
                if (group != null)
                {
                    group.Attribute(Name).Value = newGroupName;
                }

                // Saves even when no group matched, which rewrites the file unchanged.
                this.Save();
            }
        }

        /// <summary>
        /// Removes a settings group
        /// </summary>
        /// <param name="id">the group id</param>
        public void RemoveSettingsGroup(Guid id)
        {
            lock (this.SyncRoot)
            {
                if (this.SettingsDoc == null)
                {
                    this.Load();
                }

                var group = this.GetGroupElementById(id);
                if (group != null)
                {
                    // Removes the group element and every setting stored under it.
                    group.Remove();
                }

                this.Save();
            }
        }

        /// <summary>
        /// Get the settings group
        /// </summary>
        /// <returns>The settings group element</returns>
        protected override XElement GetSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // Returns null when no group has the current id, which makes the base WriteSetting
                // call CreateSettingsRootElement.
                return this.GetGroupElementById(this.currentGroupId);
            }
        }

        /// <summary>
        /// Creates a settings group
        /// </summary>
        protected override void CreateSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // With an empty id no group is added, so the base WriteSetting logs an error and
                // drops the setting.
                if (this.currentGroupId != Guid.Empty)
                {
                    this.CreateSettingsRootElement(this.currentGroupId, this.currentGroupName);
                }
            }
        }

        /// <summary>
        /// Creates a settings group
        /// </summary>
        /// <param name="id">The group id</param>
        /// <param name="name">The group name</param>
        /// <returns>The new settings group element</returns>
        protected XElement CreateSettingsRootElement(Guid id, string name)
        {
            lock (this.SyncRoot)
            {
                // XAttribute formats a Guid in lowercase hyphenated 36-character form, the same
                // text id.ToString() produces, so GetGroupElementById can find the new group.
                var idAttribute = new XAttribute(Id, id);
                var nameAttribute = new XAttribute(Name, name);

                var element = new XElement(Group, idAttribute, nameAttribute);

                // The group is added only in memory; the caller has to Save.
                this.SettingsDoc.Root.Add(element);

                return element;
            }
        }

        /// <summary>
        /// Gets the settings group element by id
        /// </summary>
        /// <param name="id">The group id</param>
        /// <returns>The settings group element</returns>
        protected XElement GetGroupElementById(Guid id)
        {
            // This is an ordinal string comparison against the id attribute. If several groups
            // share an id, only the first in document order is returned.
            return SettingsDoc.Root.Elements(Group).FirstOrDefault(group => id.ToString().Equals(group.Attribute(Id).Value));
        }

        /// <summary>
        /// Gets all group settings elements
        /// </summary>
        /// <returns>All settings group elements in the settings file</returns>
        protected IEnumerable<XElement> GetAllGroupElements()
        {
           return  SettingsDoc.Root.Elements(Group);
        }

        /// <summary>
        /// <para> Method to write a setting, may be customized in subclasses. </para>
        /// Search for descendant elements to find a place to write the setting. Create missing elements parentage if needed and possible.
        /// </summary>
        /// <typeparam name="T">The type of the setting. </typeparam>
        /// <param name="rootElement">The parent element to create the setting element under.</param>
        /// <param name="settingName">The name of the setting to write, this will also be the name of the element for serialization.</param>
        /// <param name="settingsValue">The values to write.</param>
        protected void WriteSetting<T>(XContainer rootElement, string settingName, T settingsValue)
        {
            // rootElement must not be null.
            Parameter.RequiresNotNull(rootElement);

            lock (this.SyncRoot)
            {
                // Remove old value
                var child = rootElement.Elements(settingName).FirstOrDefault();
                if (child != null)
                {
                    Log.Debug("Remove existing setting");
                    child.Remove();
                }

                // Add new setting
                try
                {
                    // Unlike the base WriteSetting, a null value still goes to the serializer, and
                    // nothing is saved here.
                    var settingValue = this.SettingsSerializer.Serialize<T>(settingName, settingsValue);
                    // The serialized document is wrapped in an element named after the setting,
                    // and its XML declaration is dropped. InnerXml later strips the wrapper off
                    // again when reading.
                    child = new XElement(settingName, XElement.Parse(settingValue));
                    rootElement.Add(child);
                }
                catch (InvalidCastException castException)
                {
                    // The old value is already removed, so after a failure the setting is missing
                    // from the in-memory document.
                    Log.Error("Unable to serialize setting {0}", castException);
                }
            }
        }
        #endregion
    }
}
