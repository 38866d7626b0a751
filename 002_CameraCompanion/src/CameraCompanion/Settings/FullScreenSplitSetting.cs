/*
 * Per-user, per-site settings for full-screen live view: saved split layouts, a default split
 * size, whether to start in full screen, whether to show views as a sequence, and the sequence
 * item duration. Each class only supplies a default through its base constructor. SettingsService
 * keys every value by the class name, so renaming a class changes where its value is stored.
 */
using CameraCompanion.ApplicationStartup.AutoStart;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.LiveView.FullScreen.Split;
using Common.Settings;

#pragma warning disable 169
namespace CameraCompanion.Settings
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "It is convenient to implement all settings in the same file")]
    internal class FullScreenSplitSetting : UserSiteSetting<SerializableList<SplitConfiguration>>, IFullScreenSplitSetting
    {
        public FullScreenSplitSetting()
            : base(new SerializableList<SplitConfiguration>())
        {
        }
    }

    internal class DefaultFullScreenSplitSizeSetting : UserSiteSetting<int[]>, IDefaultFullScreenSplitSizeSetting
    {
        /// <summary>
        /// Defaults to a two-element array of zeros.
        /// </summary>
        public DefaultFullScreenSplitSizeSetting()
            : base(new int[2])
        {
        }
    }

    internal class StartInFullScreenSetting : UserSiteSetting<bool>, IStartInFullScreenSetting
    {
        public StartInFullScreenSetting()
            : base(false)
        {
        }
    }

    internal class ShowFullScreenAsSequenceSetting : UserSiteSetting<bool>, IShowFullScreenAsSequenceSetting
    {
        public ShowFullScreenAsSequenceSetting()
            : base(false)
        {
        }
    }


    internal class SequenceItemDurationSetting : UserSiteSetting<int>, ISequenceItemDurationSetting
    {
        /// <summary>
        /// Defaults to 5 for each sequence item.
        /// </summary>
        public SequenceItemDurationSetting()
            : base(5)
        {
        }
    }
}
