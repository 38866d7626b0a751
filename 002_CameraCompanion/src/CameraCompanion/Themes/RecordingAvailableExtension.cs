/*
 * Exposes RecordingAvailable.png as a ThemeImageExtension, passing ServiceResolver's theme service
 * and image cache with the file name and "CameraCompanion".
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class RecordingAvailableExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "RecordingAvailable.png";

        /// <summary>
        /// Construction needs both services registered in ServiceResolver beforehand.
        /// </summary>
        public RecordingAvailableExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
