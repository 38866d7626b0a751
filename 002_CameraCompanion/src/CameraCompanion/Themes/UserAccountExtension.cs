/*
 * Binds UserAccount.png to ThemeImageExtension, with the theme service and image cache resolved
 * from ServiceResolver.
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class UserAccountExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "UserAccount.png";

        /// <summary>
        /// Resolve runs twice per instance, once per service, before the base constructor runs.
        /// </summary>
        public UserAccountExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
