using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
namespace Common.Settings
{

    using Telvonex.Core.Logging;

    /// <summary>
    /// <para>A readable and writeable settings file that will be read on first use and be written on changed settings.</para>
    /// <para>The implementation is thread safe. But an application can lock the object for its own use by locking SyncRoot</para>
    /// <para>Wrapped in a AlwaysReadNewSettingsRepository or a AlwaysKeepSettingsRepository for lazy loading of data file.</para>
    /// </summary>
    public class SettingsRepository : ISettingsRepository
    {
        private readonly ISettingsFileHandler settingsFileHandler;

        private readonly ISettingsUpgradeService settingsUpgradeService;

        private readonly ISettingsVersion currentSettingsVersion;

        /// <summary>
        /// Null until SettingsDoc is first read or Load runs.
        /// </summary>
        private XDocument settingsDoc;

        /// <summary>
        /// Monitor locks are reentrant, so nested calls on one thread (WriteSetting to Save, Load
        /// to Reset to Save) do not deadlock.
        /// </summary>
        private readonly object syncRoot = new object();

        public SettingsRepository(
            ISettingsFileHandler settingsFileHandler,
            ISettingsSerializer settingsSerializer,
            ISettingsUpgradeService settingsUpgradeService,
            ISettingsVersion settingsVersion)
        {
            this.settingsFileHandler = settingsFileHandler;
            this.SettingsSerializer = settingsSerializer;
            this.settingsUpgradeService = settingsUpgradeService;
            this.currentSettingsVersion = settingsVersion;
            this.Description = string.Empty;
        }

        /// <summary>
        /// The description should describe the settings in this repository, normally settings is divided into different repositories.
        /// some examples are ApplicationSettings, UserSettings, UserSiteSettings etc.
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// Gets lock object for this repository.
        /// </summary>
        protected object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        /// <summary>
        /// Get the Settings as XDocument
        /// </summary>
        protected XDocument SettingsDoc
        {
            get
            {
                // Lazy load on first access. Load always assigns a document, either from the file
                // or via Reset, unless it throws an exception it does not catch.
                lock (this.SyncRoot)
                {
                    if (this.settingsDoc == null)
                    {
                        this.Load();
                    }

                    return this.settingsDoc;
                }
            }

            private set
            {
                lock (this.SyncRoot)
                {
                    this.settingsDoc = value;
                }
            }
        }

        protected ISettingsSerializer SettingsSerializer { get; private set; }

        /// <summary>
        /// <para> Method to read a setting, may be customized in subclasses. </para>
        /// Just descendant elements are used to lookup the settings value.
        /// </summary>
        /// <typeparam name="T"> The type of the setting to read </typeparam>
        /// <param name="settingName"> The name of the setting to   read, this will also be the name of the element for serialization </param>
        /// <param name="defaultValue"> The default value, to use in case no value in settings lookup, or if the values fail to be deserialized </param>
        /// <returns> The setting </returns>
        public T ReadSetting<T>(string settingName, T defaultValue)
        {
            lock (this.SyncRoot)
            {
                // Null means the setting is absent.
                var serializedValue = this.ReadSetting(settingName);

                if (serializedValue != null)
                {
                    try
                    {
                        return this.SettingsSerializer.Deserialize<T>(serializedValue);
                    }
                    catch (InvalidCastException castException)
                    {
                        Log.Warn(
                            @"The setting {0} (type: {1}) seems to be corrupt in the settings file. The types does not match. Could not be deserialized. The default value is returned instead. Exception {2}.",
                            typeof(T),
                            settingName,
                            castException);
                        // The corrupt value stays in the file; it is replaced only when the
                        // setting is written again.
                        return defaultValue;
                    }
                    catch (InvalidOperationException invalidOperationException)
                    {
                        Log.Warn(
                            @"The setting {0} (type: {1}) seems to be corrupt in the settings file. Could not be deserialized. The default value is returned instead. Exception {2}.",
                            typeof(T),
                            settingName,
                            invalidOperationException);
                        return defaultValue;
                    }
                }

                return defaultValue;
            }
        }

        /// <summary>
        /// Write a setting, may be customized in subclasses. Just descendant elements are searched to find a place to write the setting
        /// </summary>
        /// <typeparam name="T">The type of the setting </typeparam>
        /// <param name="settingName">The name of the setting to write, this will also be the name of the element for serialization</param>
        /// <param name="settingsValue">The values to write</param>
        public void WriteSetting<T>(string settingName, T settingsValue)
        {
            lock (this.SyncRoot)
            {
                // The first write into a fresh document has no root element yet, so one has to be
                // created first.
                if (this.GetSettingsRootElement() == null)
                {
                    this.CreateSettingsRootElement();
                }

                // Looked up again because CreateSettingsRootElement returns nothing.
                var rootElement = this.GetSettingsRootElement();

                // Reached, for example, by a grouped repository whose current group id is empty.
                if (rootElement == null)
                {
                    Log.Error(@"Settings root element is null. Could not find or create it. Setting: {0}", settingName);
                    return;
                }

                // Remove old value
                var child = rootElement.Elements(settingName).FirstOrDefault();
                if (child != null)
                {
                    Log.Debug("Remove existing setting");
                    child.Remove();
                }

                // Add new setting
                if (settingsValue != null)
                {
                    try
                    {
                        var settingValue = this.SettingsSerializer.Serialize<T>(settingName, settingsValue);
                        child = new XElement(settingName, XElement.Parse(settingValue));
                        rootElement.Add(child);
                    }
                    catch (InvalidCastException castException)
                    {
                        Log.Error("Unable to serialize setting {0}", castException);
                        // Returns without saving: the old value is gone in memory but stays on
                        // disk until the next Save.
                        return;
                    }
                }

                this.Save();
            }
        }

        /// <summary>
        /// <para>Load or reload the file from disk. Only needed to call if the settings has changed on the disk and not just created via repository.</para>
        /// <para>The file is specified in constructor. </para>
        /// </summary>
        public void Load()
        {
            lock (this.SyncRoot)
            {
                if (this.settingsFileHandler.SettingsFileExists())
                {
                    try
                    {
                        Log.Info("Start reading {0}", this.settingsFileHandler.FilePath);
                        using (var reader = this.settingsFileHandler.CreateTextReader())
                        {
                            // Goes through the setter so the assignment happens under the lock.
                            this.SettingsDoc = XDocument.Load(reader);
                            Log.Info("Completed reading {0}", this.settingsFileHandler.FilePath);
                        }

                        // A root without a version attribute throws FormatException, which is
                        // caught below and resets the file; so does a non-numeric version.
                        var settingsVersionFromFile = ReadSettingsVersion(this.SettingsDoc);

                        // For example, a file at version 1 with current version 3 is upgraded and
                        // saved right away.
                        if (this.currentSettingsVersion.Value > settingsVersionFromFile)
                        {
                            // Needs to be upgraded, but not lower 
                            Log.Info("Upgrade of settings needed.");
                            this.SettingsDoc = this.settingsUpgradeService.Upgrade(this.SettingsDoc, this.Description, settingsVersionFromFile, this.currentSettingsVersion.Value);
                            this.Save();
                        }
                        else if (this.currentSettingsVersion.Value < settingsVersionFromFile)
                        {
                            Log.Info(
                                "The settings in loaded settings file is higher than excpected. Probably because of an application downgrade. The settings will be loaded and settings that are compatible will be used. In other cases default values will be used. this will be logged as warnings.");
                        }

                        return;
                    }
                    catch (XmlException xmlException)
                    {
                        Log.Info(@"The settingsfile was either just created or corrupt, no settings loaded. New settings will be created. Exception {0}", xmlException);
                        // Reset saves right away, so the unreadable file on disk is replaced by an
                        // empty document. An empty file also ends up here.
                        this.Reset();
                        return;
                    }
                    catch (FormatException formatException)
                    {
                        Log.Warn("The settingsfile was corrupt, no root element or noversion found. New settings  will be created. Exception {0}", formatException);
                        this.Reset();
                        return;
                    }
                    catch (IOException ioException)
                    {
                        Log.Warn("Exception trying to load settings file. New settings will be created. Exception {0}", ioException);
                        this.Reset();
                        return;
                    }
                    catch (NotSupportedException notSupportedException)
                    {
                        Log.Warn("Exception trying to load settings file. New settings will be created. Exception {0}", notSupportedException);
                        this.Reset();
                        return;
                    }
                }

                // Also reached when no file exists; Reset writes a fresh one.
                Log.Info("No previous settingsfile exists.");
                this.Reset();
            }
        }

        /// <summary>
        /// Save settings to file
        /// </summary>
        public void Save()
        {
            lock (this.SyncRoot)
            {
                // If the directory cannot be created, nothing is written and the changes stay only
                // in memory.
                if (this.settingsFileHandler.CreateSettingsPathIfNotExists())
                {
                    lock (this.SyncRoot)
                    {
                        try
                        {
                            Log.Info("Start writing {0}", this.settingsFileHandler.FilePath);
                            // The writer truncates the file first, so a failure during writing can
                            // leave it partly written.
                            using (var writer = this.settingsFileHandler.CreateTextWriter())
                            {
                                this.SettingsDoc.Save(writer);
                                Log.Info("Completed writing {0}", this.settingsFileHandler.FilePath);
                            }

                            return;
                        }
                        catch (UnauthorizedAccessException unauthorizedAccessException)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", unauthorizedAccessException);
                            return;
                        }
                        catch (global::System.Security.SecurityException securityException)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", securityException);
                            return;
                        }
                        catch (IOException ioException)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", ioException);
                            return;
                        }
                    }
                }

                Log.Warn("Failed to save settings to file, could not read/create settings path.");
            }
        }

        /// <summary>
        /// Reset the settings, creating new xml document. Empty settings.
        /// </summary>
        public void Reset()
        {
            lock (this.SyncRoot)
            {
                // For example, version 3 produces a root of <settings version="3"
                // description="UserSettings"/>.
                var version = this.currentSettingsVersion.Value.ToString(CultureInfo.InvariantCulture);
                var versionAttribute = new XAttribute("version", version);
                // Subclasses set Description in their constructor body, after this base
                // constructor. Because loading is lazy, the first Reset already sees their value.
                var descriptionAttribute = new XAttribute("description", this.Description);

                this.SettingsDoc = new XDocument(
                    new XDeclaration("1.0", "UTF-16", "yes"),
                    new XElement("settings", versionAttribute, descriptionAttribute));

                // Writes at once, so a missing or corrupt file is replaced on disk on first
                // access.
                this.Save();
            }
        }

        /// <summary>
        /// Method to read a setting, this is the default implementation, that is only descendant elements are used to lookup the settings value.
        /// </summary>
        /// <param name="settingName"> The name of the setting to   read, this will also be the name of the element for serialization </param>
        /// <returns> The value if found </returns>
        public string ReadSetting(string settingName)
        {
            lock (this.SyncRoot)
            {
                var rootElement = this.GetSettingsRootElement();
                // Descendants searches at any depth; the first match in document order wins.
                if (rootElement == null || rootElement.Descendants(settingName).FirstOrDefault() == null)
                {
                    return null;
                }

                // Returns the serialized value without the wrapper element that WriteSetting
                // added.
                return InnerXml(rootElement.Descendants(settingName).FirstOrDefault());
            }
        }

        /// <summary>
        /// Get the settings root element, others elements will be added to the root element.
        /// </summary>
        /// <returns>The root element</returns>
        protected virtual XElement GetSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // The ungrouped repositories keep all settings in the first "group" element, which
                // has no id.
                return this.SettingsDoc.Root.Elements("group").FirstOrDefault();
            }
        }

        /// <summary>
        /// Creates a settings root element. Usefull when changing to a new settings based on other setting.
        /// </summary>
        protected virtual void CreateSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // Adds a group with no id or name attributes.
                this.SettingsDoc.Root.Add(new XElement("group"));
            }
        }

        private static int ReadSettingsVersion(XDocument settings)
        {
            if (settings.Root == null || settings.Root.Attribute("version") == null || settings.Root.Attribute("version").Value == null)
            {
                throw new FormatException("The settings document has not the the expected format");
            }

            // For example, version="2" gives 2.
            return int.Parse(settings.Root.Attribute("version").Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the XML containing the element's children.
        /// </summary>
        /// <param name="element"> The element to find children to, no deep search </param>
        /// <returns> The children as string of XML code </returns>
        protected static string InnerXml(XElement element)
        {
            // Strips the wrapper tags by text replacement. For example,
            // <Volume><int>5</int></Volume> gives "<int>5</int>". This works only because
            // WriteSetting creates the wrapper without attributes.
            return element.ToString(SaveOptions.DisableFormatting).Trim().Replace(
                string.Format(CultureInfo.InvariantCulture, "<{0}>", element.Name),
                string.Empty).Trim().Replace(
                    string.Format(CultureInfo.InvariantCulture, "</{0}>", element.Name),
                    string.Empty).Trim();
        }
    }
}
