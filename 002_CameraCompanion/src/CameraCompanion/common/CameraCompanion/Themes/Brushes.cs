/*
 * Collects the string keys used to look up the application's named brush resources, so code names
 * a brush through a property rather than a typed literal. Each getter returns a constant equal to
 * its own property name, with no computation, state or caching. Nothing here creates or finds a
 * brush; a key only yields a resource if some resource dictionary defines that exact string.
 */
using System.Windows;
using System.Windows.Media;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// In this file and in others in CameraCompanion.Themes, the simple name Brushes binds to this
    /// class before any Brushes imported by a top-of-file using directive such as
    /// System.Windows.Media. WPF's predefined brushes therefore need their full name there.
    /// </summary>
    public static class Brushes
    {
        public static string ApplicationBackgroundBrush
        {
            get
            {
                // Keys are matched exactly, casing included, so the literal must be spelled
                // exactly like the resource's key. The getter returns the same interned string on
                // every read.
                return "ApplicationBackgroundBrush";
            }
        }

        public static string SwitchSiteBackgroundBrush
        {
            get
            {
                return "SwitchSiteBackgroundBrush";
            }
        }

        public static string WorkspaceBarTextBrush
        {
            get
            {
                return "WorkspaceBarTextBrush";
            }
        }

        /// <summary>
        /// LightToolBarControlsBrush, LightToolBarControlsHoverBrush and
        /// LightToolBarControlsSelectedBrush are three separate keys declared apart; declaration
        /// order has no effect on any lookup.
        /// </summary>
        public static string LightToolBarControlsBrush
        {
            get
            {
                return "LightToolBarControlsBrush";
            }
        }

        public static string HoverBrush
        {
            get
            {
                return "HoverBrush";
            }
        }

        public static string SelectionBrush
        {
            get
            {
                return "SelectionBrush";
            }
        }

        public static string TopBarBrush
        {
            get
            {
                return "TopBarBrush";
            }
        }

        public static string StatusBackgroundBrush
        {
            get
            {
                return "StatusBackgroundBrush";
            }
        }

        public static string PlaybackStatusBorderBrush
        {
            get
            {
                return "PlaybackStatusBorderBrush";
            }
        }

        public static string CameraSelectionBrush
        {
            get
            {
                return "CameraSelectionBrush";
            }
        }

        public static string CameraThumbnailLabelBackgroundBrush
        {
            get
            {
                return "CameraThumbnailLabelBackgroundBrush";
            }
        }

        /// <summary>
        /// This key and the three after it, LightControlHoverBackground, VolumeControlFilled and
        /// VolumeControlEmpty, do not end in Brush. The literal copies the name as written, so a
        /// hand-written key for them carries no Brush ending.
        /// </summary>
        public static string LightControlSelectedBackground
        {
            get
            {
                return "LightControlSelectedBackground";
            }
        }

        public static string LightControlHoverBackground
        {
            get
            {
                return "LightControlHoverBackground";
            }
        }

        public static string VolumeControlFilled
        {
            get
            {
                return "VolumeControlFilled";
            }
        }

        public static string VolumeControlEmpty
        {
            get
            {
                return "VolumeControlEmpty";
            }
        }

        public static string NextCameraBackgroundBrush
        {
            get
            {
                return "NextCameraBackgroundBrush";
            }
        }

        public static string LightToolBarControlsHoverBrush
        {
            get
            {
                return "LightToolBarControlsHoverBrush";
            }
        }

        public static string LightToolBarControlsSelectedBrush
        {
            get
            {
                return "LightToolBarControlsSelectedBrush";
            }
        }

        /// <summary>
        /// DialogBottomBarBrush, DialogToolBarBrush and DialogToolBarBorderBrush share a prefix but
        /// are independent keys; changing one leaves the others untouched.
        /// </summary>
        public static string DialogBottomBarBrush
        {
            get
            {
                return "DialogBottomBarBrush";
            }
        }

        public static string PathBrush
        {
            get
            {
                return "PathBrush";
            }
        }

        /// <summary>
        /// DetailsBackgroundBrush is not part of the DetailsPane group further down; the strings
        /// differ, so each resolves on its own.
        /// </summary>
        public static string DetailsBackgroundBrush
        {
            get
            {
                return "DetailsBackgroundBrush";
            }
        }

        public static string StorageSetupForegroundBrush
        {
            get
            {
                return "StorageSetupForegroundBrush";
            }
        }

        /// <summary>
        /// The class is static and has only getters, so keys cannot be replaced at run time;
        /// changing one means editing its literal.
        /// </summary>
        public static string PopupBorderBrush
        {
            get
            {
                return "PopupBorderBrush";
            }
        }

        /// <summary>
        /// Each literal equals its property name, and property names must be unique within a class,
        /// so no two keys here can collide. A new property that follows the same pattern keeps that
        /// guarantee.
        /// </summary>
        public static string NetworkShareWizardSelectionBrush
        {
            get
            {
                return "NetworkShareWizardSelectionBrush";
            }
        }

        public static string NetworkShareWizardHoverBrush
        {
            get
            {
                return "NetworkShareWizardHoverBrush";
            }
        }

        public static string NetworkShareWizardSelectionForegroundBrush
        {
            get
            {
                return "NetworkShareWizardSelectionForegroundBrush";
            }
        }

        public static string ZoomBackgroundBrush
        {
            get
            {
                return "ZoomBackgroundBrush";
            }
        }

        public static string InformationBrush
        {
            get
            {
                return "InformationBrush";
            }
        }

        public static string SeparatorBrush
        {
            get
            {
                return "SeparatorBrush";
            }
        }

        /// <summary>
        /// Slider background, foreground and thumb mouse-over are three separate resources, so
        /// changing the look of one slider part through these keys touches only that key.
        /// </summary>
        public static string SliderBackgroundBrush
        {
            get
            {
                return "SliderBackgroundBrush";
            }
        }

        public static string SliderForegroundBrush
        {
            get
            {
                return "SliderForegroundBrush";
            }
        }

        public static string SliderThumbMouseOverBrush
        {
            get
            {
                return "SliderThumbMouseOverBrush";
            }
        }

        public static string DialogToolBarBrush
        {
            get
            {
                return "DialogToolBarBrush";
            }
        }

        public static string DialogToolBarBorderBrush
        {
            get
            {
                return "DialogToolBarBorderBrush";
            }
        }

        public static string TextForegroundBrush
        {
            get
            {
                return "TextForegroundBrush";
            }
        }

        /// <summary>
        /// FlyOutSelectionBrush and FlyOutHoverBrush keep the capital O of FlyOut in both the
        /// property and the string, so a lookup written as "FlyoutSelectionBrush" would not match.
        /// </summary>
        public static string FlyOutSelectionBrush
        {
            get
            {
                return "FlyOutSelectionBrush";
            }
        }

        public static string FlyOutHoverBrush
        {
            get
            {
                return "FlyOutHoverBrush";
            }
        }

        /// <summary>
        /// Six keys with the ConfigurationMenu prefix run from here to
        /// ConfigurationMenuSelectedForegroundBrush; Selected and SelectedForeground are distinct
        /// keys, not one.
        /// </summary>
        public static string ConfigurationMenuBackgroundBrush
        {
            get
            {
                return "ConfigurationMenuBackgroundBrush";
            }
        }

        public static string ConfigurationMenuBorderBrush
        {
            get
            {
                return "ConfigurationMenuBorderBrush";
            }
        }

        public static string ConfigurationMenuSelectedBrush
        {
            get
            {
                return "ConfigurationMenuSelectedBrush";
            }
        }

        public static string ConfigurationMenuHoverBrush
        {
            get
            {
                return "ConfigurationMenuHoverBrush";
            }
        }

        public static string ConfigurationMenuForegroundBrush
        {
            get
            {
                return "ConfigurationMenuForegroundBrush";
            }
        }

        public static string ConfigurationMenuSelectedForegroundBrush
        {
            get
            {
                return "ConfigurationMenuSelectedForegroundBrush";
            }
        }

        /// <summary>
        /// The pane, its line, its info text and its disabled text each get their own DetailsPane
        /// key.
        /// </summary>
        public static string DetailsPaneBrush
        {
            get
            {
                return "DetailsPaneBrush";
            }
        }

        public static string DetailsPaneLineBrush
        {
            get
            {
                return "DetailsPaneLineBrush";
            }
        }

        public static string DetailsPaneInfoTextBrush
        {
            get
            {
                return "DetailsPaneInfoTextBrush";
            }
        }

        public static string DetailsPaneDisabledTextBrush
        {
            get
            {
                return "DetailsPaneDisabledTextBrush";
            }
        }

        public static string EditableTextControlForegroundHoverBrush
        {
            get
            {
                return "EditableTextControlForegroundHoverBrush";
            }
        }

        public static string CameraSettingsToolBarSeparatorBrush
        {
            get
            {
                return "CameraSettingsToolBarSeparatorBrush";
            }
        }

        public static string EditIconBrush
        {
            get
            {
                return "EditIconBrush";
            }
        }

        public static string LogInHyperlinkBrush
        {
            get
            {
                return "LogInHyperlinkBrush";
            }
        }

        public static string AvailableAppsBrush
        {
            get
            {
                return "AvailableAppsBrush";
            }
        }

        public static string LogInHeaderBrush
        {
            get
            {
                return "LogInHeaderBrush";
            }
        }

        /// <summary>
        /// ErrorBackgroundBrush, InformationBackgroundBrush and WarningBackgroundBrush form a set
        /// of three background keys; InformationBrush, declared earlier, is a separate key from
        /// InformationBackgroundBrush.
        /// </summary>
        public static string ErrorBackgroundBrush
        {
            get
            {
                return "ErrorBackgroundBrush";
            }
        }

        public static string InformationBackgroundBrush
        {
            get
            {
                return "InformationBackgroundBrush";
            }
        }

        public static string WarningBackgroundBrush
        {
            get
            {
                return "WarningBackgroundBrush";
            }
        }

        /// <summary>
        /// There are three message text keys, a plain, a Modest and a Warning variant, each
        /// returned as its own literal.
        /// </summary>
        public static string MessageTextBrush
        {
            get
            {
                return "MessageTextBrush";
            }
        }

        public static string ModestMessageTextBrush
        {
            get
            {
                return "ModestMessageTextBrush";
            }
        }

        public static string WarningMessageTextBrush
        {
            get
            {
                return "WarningMessageTextBrush";
            }
        }

        public static string TextBoxInlineInformationBrush
        {
            get
            {
                return "TextBoxInlineInformationBrush";
            }
        }

        public static string WelcomeBackgroundBrush
        {
            get
            {
                return "WelcomeBackgroundBrush";
            }
        }

        /// <summary>
        /// IconForegroundBrush is independent of TextForegroundBrush, and each lookup succeeds only
        /// if its own key is defined.
        /// </summary>
        public static string IconForegroundBrush
        {
            get
            {
                return "IconForegroundBrush";
            }
        }

        public static string ClearButtonHoverBrush
        {
            get
            {
                // This is the last key in the class; like the others, its getter returns a
                // non-empty literal and never null.
                return "ClearButtonHoverBrush";
            }
        }
    }
}
