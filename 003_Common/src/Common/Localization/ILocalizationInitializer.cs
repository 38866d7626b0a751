/*
 * Contract that sets the current language given the UI thread and reports the outcome as a bool.
 */
using System.Threading;

namespace Common.Localization
{
    public interface ILocalizationInitializer
    {
        bool SetCurrentLanguage(Thread uiThread);
    }
}
