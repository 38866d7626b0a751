/*
 * Contract for a readable and writable CurrentLanguage string.
 */
namespace Common.Localization
{
    public interface ILanguageSetting
    {
        string CurrentLanguage { get; set; }
    }
}
