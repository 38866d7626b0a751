/*
 * Routes each setting read or write to one of four repositories, chosen by which scope interface
 * the setting implements, and uses the setting's type name as its key. The site and user
 * repositories are Lazy, so each is created only when a setting of its scope is first used; the
 * application repository exists from the start. The checks run in a fixed order, so a setting
 * implementing several scope interfaces goes to the first match.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.Settings;

namespace CameraCompanion.Settings.Private
{
    internal class SettingsService : ISettingsService
    {
        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        private readonly Lazy<IApplicationSiteSettingsRepository> applicationSiteSettingsRepository;

        private readonly Lazy<IUserSettingsRepository> userSettingsRepository;

        private readonly Lazy<IUserSiteSettingsRepository> userSiteSettingsRepository;

        public SettingsService(
            IApplicationSettingsRepository applicationSettingsRepository,
            Lazy<IApplicationSiteSettingsRepository> applicationSiteSettingsRepository, 
            Lazy<IUserSettingsRepository> userSettingsRepository, 
            Lazy<IUserSiteSettingsRepository> userSiteSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
            this.userSettingsRepository = userSettingsRepository;
            this.userSiteSettingsRepository = userSiteSettingsRepository;
        }

        /// <summary>
        /// Example: if a setting class named StartInFullScreenSetting implements
        /// IUserSiteSetting&lt;bool&gt;, it is read from userSiteSettingsRepository under the key
        /// StartInFullScreenSetting, passing defaultValue along. A setting matching no scope throws
        /// the exception built by Asserter.FailException.
        /// </summary>
        public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue)
        {
            if (setting is IApplicationSiteSetting<T>)
            {
                return applicationSiteSettingsRepository.Value.ReadSetting(setting.GetType().Name, defaultValue);
            }

            if (setting is IUserSiteSetting<T>)
            {
                return userSiteSettingsRepository.Value.ReadSetting(setting.GetType().Name, defaultValue);
            }
            
            if (setting is IUserSetting<T>)
            {
                return userSettingsRepository.Value.ReadSetting(setting.GetType().Name, defaultValue);
            }

            if (setting is IApplicationSetting<T>)
            {
                return applicationSettingsRepository.ReadSetting(setting.GetType().Name, defaultValue);
            }

            throw Asserter.FailException("Unknown scope of setting " + setting.GetType().Name);
        }

        /// <summary>
        /// Uses the same dispatch order as ReadSetting. An unknown scope calls Asserter.Fail
        /// instead of throwing directly, so whether the completion log line still runs depends on
        /// what Asserter does.
        /// </summary>
        public void WriteSetting<T>(IReadSetting<T> setting, T value)
        {
            Log.Info("Start write of: {0}", setting.GetType().Name);
            if (setting is IApplicationSiteSetting<T>)
            {
                applicationSiteSettingsRepository.Value.WriteSetting(setting.GetType().Name, value);
            }
            else if (setting is IUserSiteSetting<T>)
            {
                userSiteSettingsRepository.Value.WriteSetting(setting.GetType().Name, value);
            }
            else if (setting is IUserSetting<T>)
            {
                userSettingsRepository.Value.WriteSetting(setting.GetType().Name, value);
            }
            else if (setting is IApplicationSetting<T>)
            {
                applicationSettingsRepository.WriteSetting(setting.GetType().Name, value);
            }
            else
            {
                Asserter.Fail("Unknown scope of setting " + setting.GetType().Name);
            }

            Log.Debug("Completed write of: {0}", setting.GetType().Name);
        }
    }
}
