/*
 * Holds the current UI language as a single shared instance and implements two ILanguageSetting
 * interfaces, so localization code and product-update code read the same value.
 */
namespace CameraCompanion.Components.Localization
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;

    [SingleInstance]
    public class LanguageSetting : ILanguageSetting, Services.Components.ProductUpdates.ILanguageSetting
    {
        private string currentLanguage;
        public string CurrentLanguage
        {
            get
            {
                // Reading before the first assignment throws instead of returning null; since null
                // can never be assigned, every read after the first set succeeds.
                if (this.currentLanguage == null)
                {
                    throw new System.InvalidOperationException("The current language is not set.");
                }

                return this.currentLanguage;
            }

            set
            {
                Parameter.RequiresNotNull(value, "Current language cannot be set to null.");

                this.currentLanguage = value;
            }
        }
    }
}
