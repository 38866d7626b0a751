/*
 * Declares the ThemeImageExtension for Camera.png, built from ServiceResolver's theme service and
 * IThemeImageCache plus the "CameraCompanion" argument.
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class CameraExtension : ThemeImageExtension
    {
        /// <summary>
        /// Static readonly, so it is set once at type initialization and then read by
        /// ThemeImageConstants.Camera.
        /// </summary>
        public static readonly string ImageFileName = "Camera.png";

        public CameraExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
