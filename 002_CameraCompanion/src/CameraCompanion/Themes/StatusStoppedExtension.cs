/*
 * Provides StatusStopped.png as a ThemeImageExtension backed by services that ServiceResolver
 * resolves at construction.
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class StatusStoppedExtension : ThemeImageExtension
    {
        /// <summary>
        /// ThemeImageConstants.StatusStopped passes this same string to ThemeImageCache.GetImage.
        /// </summary>
        public static readonly string ImageFileName = "StatusStopped.png";

        public StatusStoppedExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
