/*
 * Builds the ThemeImageExtension for NoRecordingAvailable.png from the theme service and
 * IThemeImageCache that ServiceResolver supplies.
 */
using System.Diagnostics.CodeAnalysis;
using Telvonex.Themes.ThemeImage;
using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Same type.")]
    internal class NoRecordingAvailableExtension : ThemeImageExtension
    {
        /// <summary>
        /// Distinct from RecordingAvailableExtension's file;
        /// ThemeImageConstants.NoRecordingAvailable reads this one.
        /// </summary>
        public static readonly string ImageFileName = "NoRecordingAvailable.png";

        public NoRecordingAvailableExtension()
            : base(ServiceResolver.Resolve<Telvonex.Themes.IThemeService>(), ServiceResolver.Resolve<IThemeImageCache>(), ImageFileName, "CameraCompanion")
        {
        }
    }
}
