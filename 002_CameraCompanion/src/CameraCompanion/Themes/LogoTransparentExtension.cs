/*
 * Gives LogoTransparent.png a ThemeImageExtension built from ServiceResolver's theme service and
 * IThemeImageCache plus "CameraCompanion".
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class LogoTransparentExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "LogoTransparent.png";

        /// <summary>
        /// The base receives the resolved instances, so this class holds no service state of its
        /// own.
        /// </summary>
        public LogoTransparentExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
