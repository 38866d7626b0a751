/*
 * Product settings that fix where settings live: a machine-wide and a per-user data folder, four
 * settings file names, and the settings format version. Both folders append the company name and
 * then the product name. For example, company A and product B give the common application data
 * folder followed by A\B.
 */
using System;
using System.IO;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class ApplicationDataPath : ProductSetting<string>, IApplicationDataPath
    {
        /// <summary>
        /// Path.Combine throws on a null part, so both names must be present in the version
        /// resource.
        /// </summary>
        public ApplicationDataPath(CompanyName companyName, ProductName productName)
            : base(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    companyName.Value, productName.Value))
        {
        }
    }

    internal class CurrentUserApplicationDataPath : ProductSetting<string>, ICurrentUserApplicationDataPath
    {
        public CurrentUserApplicationDataPath(CompanyName companyName, ProductName productName)
            : base(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    companyName.Value, productName.Value))
        {
        }
    }

    internal class ApplicationSiteSettingsFileName : ProductSetting<string>, IApplicationSiteSettingsFileName
    {
        public ApplicationSiteSettingsFileName()
            : base("ApplicationSiteSettings.xml")
        {
        }
    }

    internal class UserSiteSettingsFileName : ProductSetting<string>, IUserSiteSettingsFileName
    {
        public UserSiteSettingsFileName()
            : base("UserSiteSettings.xml")
        {
        }
    }

    internal class UserSettingsFileName : ProductSetting<string>, IUserSettingsFileName
    {
        public UserSettingsFileName()
            : base("UserSettings.xml")
        {
        }
    }

    internal class ApplicationSettingsFileName : ProductSetting<string>, IApplicationSettingsFileName
    {
        public ApplicationSettingsFileName()
            : base("ApplicationSettings.xml")
        {
        }
    }

    internal class SettingsVersion : ProductSetting<int>, ISettingsVersion
    {
        /// <summary>
        /// Settings format version 2, supplied as ISettingsVersion to repositories such as
        /// ApplicationSiteSettingsRepository along with the upgrade service.
        /// </summary>
        public SettingsVersion()
            : base(2)
        {
        }
    }
}
