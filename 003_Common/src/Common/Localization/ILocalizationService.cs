/*
 * Contract for getting the current language code as a string.
 */
namespace Common.Localization
{
    public interface ILocalizationService
    {
        string GetCurrentLanguageCode();
    }
}
