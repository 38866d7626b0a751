/*
 * Prepares the UI thread's culture at startup. It copies the calling thread's culture with
 * European digits and a Gregorian calendar, and reads the language code from the localization
 * service into the shared language setting. It logs the culture state, then applies that code both
 * as the UI culture and as the lookup culture of the generated resources.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Localization
{
    public class LocalizationInitializer : ILocalizationInitializer
    {
        private readonly ILocalizationService localizationService;
        private readonly ILanguageSetting languageSetting;

        public LocalizationInitializer(ILocalizationService localizationService, ILanguageSetting languageSetting)
        {
            this.localizationService = localizationService;
            this.languageSetting = languageSetting;
        }

        /// <returns>Returns false on failure.</returns>
        public bool SetCurrentLanguage(Thread uiThread)
        {
            //Make sure that the CLR inserts European digits instead of Arabic even for Arabic languages.
            uiThread.CurrentCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
            // A CultureInfo built from the LCID is a new writable instance, so the next two lines
            // can change its number format and calendar; the thread's own culture object may be
            // read-only.
            uiThread.CurrentCulture.NumberFormat.DigitSubstitution = DigitShapes.None;
            // Forcing the Gregorian calendar keeps dates formatted the same way whatever calendar
            // the system culture defaults to.
            uiThread.CurrentCulture.DateTimeFormat.Calendar = new GregorianCalendar();

            // The setting is written before the try block, so the error path below can log the
            // code that failed.
            this.languageSetting.CurrentLanguage = this.localizationService.GetCurrentLanguageCode();

            Log.Info("Current language setting is: " + this.languageSetting.CurrentLanguage);
            Log.Info("Current culture: " + CultureInfo.CurrentCulture);
            Log.Info("Current UI culture: " + CultureInfo.CurrentUICulture);
            Log.Info("Installed UI culture: " + CultureInfo.InstalledUICulture);
            Log.Info("Current input language: " + InputLanguageManager.Current.CurrentInputLanguage);

            try
            {
                // An unknown or malformed code makes the CultureInfo constructor throw an
                // ArgumentException (CultureNotFoundException derives from it), which lands in the
                // catch.
                uiThread.CurrentUICulture = new CultureInfo(this.languageSetting.CurrentLanguage);
                Resources.Culture = uiThread.CurrentUICulture;
            }
            catch (ArgumentException)
            {
                Log.Error("Invalid language code: {0}. Closing application.", this.languageSetting.CurrentLanguage);
                MessageBox.Show(Resources.Startup_InstallationCorrupt, Resources.Startup_InstallationCorrup_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                // The UI culture is left unchanged here, and the caller decides what to do with
                // the false result.
                return false;
            }

            return true;
        }
    }
}
