/*
 * Prepares the UI thread's culture at startup: a copy of the calling thread's culture with fixed
 * digit and calendar settings, then a UI culture from the localization service's language code. It
 * records that code in the shared language setting and logs culture details. A code that is not a
 * valid culture name is reported by returning false.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
namespace Common.Localization.Private
{

    using Telvonex.Core.Logging;

    using Resources = Properties.Resources;

    internal class LocalizationInitializer : ILocalizationInitializer
    {
        private readonly ILocalizationService localizationService;
        private readonly ILanguageSetting languageSetting;

        public LocalizationInitializer(ILocalizationService localizationService, ILanguageSetting languageSetting)
        {
            this.localizationService = localizationService;
            this.languageSetting = languageSetting;
        }

        public bool SetCurrentLanguage(Thread uiThread)
        {
            uiThread.CurrentCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
            // These edits take effect because the CultureInfo constructed above is writable;
            // numbers then use plain digits and dates use the Gregorian calendar.
            uiThread.CurrentCulture.NumberFormat.DigitSubstitution = DigitShapes.None;
            uiThread.CurrentCulture.DateTimeFormat.Calendar = new GregorianCalendar();

            // Set language setting for future reference onwards
            this.languageSetting.CurrentLanguage = this.localizationService.GetCurrentLanguageCode();

            // Log language stuff (helpful for debugging)
            Log.Info("Current language setting is: " + this.languageSetting.CurrentLanguage);
            // These entries read the calling thread's cultures, which differ from uiThread's
            // unless uiThread is the calling thread.
            Log.Info("Current culture: " + CultureInfo.CurrentCulture);
            Log.Info("Current UI culture: " + CultureInfo.CurrentUICulture);
            Log.Info("Installed UI culture: " + CultureInfo.InstalledUICulture);
            Log.Info("Current input language: " + InputLanguageManager.Current.CurrentInputLanguage);
            
            // Do a culture validation at this point
            try
            {
                uiThread.CurrentUICulture = new CultureInfo(this.languageSetting.CurrentLanguage);
            }
            catch (ArgumentException)
            {
                Log.Error("Invalid language code: {0}. Closing application.", this.languageSetting.CurrentLanguage);
                // The message box is shown on failure and false is returned; true means the UI
                // culture was applied.
                MessageBox.Show(Resources.Startup_InstallationCorrupt, Resources.Startup_InstallationCorrup_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }
    }
}
