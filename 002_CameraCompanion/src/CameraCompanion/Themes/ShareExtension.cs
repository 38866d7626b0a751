/*
 * Declares the ThemeImageExtension for Share.png; its constructor resolves the two theme services
 * and forwards them to the base.
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class ShareExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "Share.png";

        /// <summary>
        /// The file name argument is this class's static field, which ThemeImageConstants.Share
        /// also uses.
        /// </summary>
        public ShareExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
