/*
 * Holds the current site's password in memory and, when the user chooses to save it, keeps a copy
 * in the site's user setting, protected for the current user. The saved copy is read back lazily
 * the first time the password is needed.
 */
using Common.Settings;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.Access.Password.Private
{
    /// <summary>
    /// The current site's password: kept in memory while the user is logged in, and in the site's user setting,
    /// protected for the current user, when the user asks to save it.
    /// </summary>
    internal class PasswordService : IPasswordService
    {
        private readonly IPasswordSetting passwordSetting;
        private readonly IStringProtector stringProtector;
        private readonly ISettingsService settingsService;
        private string password;

        public PasswordService(IPasswordSetting passwordSetting, IStringProtector stringProtector, ISettingsService settingsService)
        {
            this.passwordSetting = passwordSetting;
            this.stringProtector = stringProtector;
            this.settingsService = settingsService;
        }

        public string Password
        {
            get
            {
                // The saved copy is unprotected only while nothing is held in memory. After
                // ResetInMemoryPassword, a saved password is read back on the next get. Without a
                // saved password, null is returned.
                if (password == null && SavePassword)
                {
                    password = stringProtector.UnprotectWithCurrentUser(passwordSetting.Value.Password);
                }

                return password;
            }
        }

        public bool SavePassword
        {
            get { return passwordSetting.Value.SavePassword; }
        }

        public void SetPassword(string password, bool savePassword)
        {
            Log.Info("Setting the site password, save password: {0}", savePassword);
            this.password = password;
            // When the password is not to be saved, an empty string is written, so any earlier
            // saved copy is dropped from the setting.
            settingsService.WriteSetting(passwordSetting, new PasswordSerializable
            {
                SavePassword = savePassword,
                Password = savePassword ? stringProtector.ProtectWithCurrentUser(password) : string.Empty
            });
        }

        public void ResetSavedPassword()
        {
            // Writes a default-constructed setting value. The in-memory password is left as it is.
            settingsService.WriteSetting(passwordSetting, new PasswordSerializable());
        }

        public void ResetInMemoryPassword()
        {
            password = null;
        }
    }
}
