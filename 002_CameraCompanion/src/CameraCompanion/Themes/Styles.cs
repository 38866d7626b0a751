using System.Windows;
using System.Windows.Controls;
using Telvonex.Core;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Each property returns a fixed style resource key. The returned text has to match exactly
    /// where the style is defined, or a lookup by this key finds nothing.
    /// </summary>
    public static class Styles
    {
        #region Public properties

        /// <summary>Default styles key for the TextBlock.</summary>
        public static string DefaultTextBlockStyleKey
        {
            get
            {
                return "DefaultTextBlockStyle";
            }
        }

        /// <summary>Default styles key for the TextBlock.</summary>
        public static string TitleTextBlockStyleKey
        {
            get
            {
                return "TitleTextBlockStyle";
            }
        }

        /// <summary>Default styles key for the TextBlock.</summary>
        public static string DescriptionTextBlockStyleKey
        {
            get
            {
                return "DescriptionTextBlockStyle";
            }
        }

        /// <summary>Default styles key for the TextBlock.</summary>
        public static string HeaderTextBlockStyleKey
        {
            get
            {
                return "HeaderTextBlockStyle";
            }
        }

        /// <summary>Key for the ExpanderButton style.</summary>
        public static string ExpanderButtonStyleKey
        {
            get
            {
                // Unlike most keys here, this value ends in "StyleKey". Any definition or lookup
                // must use that exact text.
                return "ExpanderButtonStyleKey";
            }
        }

        /// <summary>Key for the ToolBarSlider style.</summary>
        public static string ToolBarSliderStyleKey
        {
            get
            {
                // This value also keeps the "StyleKey" ending, so it is not derived from the
                // property name by any rule.
                return "ToolBarSliderStyleKey";
            }
        }

        ///<summary>
        ///Style for the Camera Settings tool bar button.
        /// </summary>
        public static string CameraSettingsToolBarButtonStyleKey
        {
            get
            {
                return "CameraSettingsToolBarButtonStyle";
            }
        }

        /// <summary>Default styles key for the Login button.</summary>
        public static string LogInButtonStyleKey
        {
            get
            {
                return "LogInButtonStyle";
            }
        }

        #endregion Public properties
    }
}
