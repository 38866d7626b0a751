/*
 * Holds the language code once LocalizationInitializer stores it. Reading it before that throws
 * InvalidOperationException, and null cannot be assigned, so a value that is read is never null.
 */
using System;
namespace Common.Localization.Private
{

    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;

    [SingleInstance]
    internal class LanguageSetting : ILanguageSetting
    {
        private string currentLanguage;

        public string CurrentLanguage
        {
            get
            {
                if (this.currentLanguage == null)
                {
                    throw new InvalidOperationException("The current language is not set.");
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
