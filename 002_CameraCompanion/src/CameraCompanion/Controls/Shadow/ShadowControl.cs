/*
 * A content control that holds a width and a strength for each of the four shadow sides as
 * dependency properties, for use by its style. The static constructor points the default style key
 * at this type, so WPF looks up the style by ShadowControl rather than using the ContentControl
 * style. None of the eight properties registers metadata, so each one defaults to 0.0 until it is
 * set.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace CameraCompanion.Controls.Shadow
{
    /// <summary>
    /// Implementation of a control that can be wrapped around other control to display dropshadow
    /// behind the other control when it is not empty. 
    /// </summary>
    public class ShadowControl : ContentControl
    {
        /// <summary>
        /// Runs once before the type is first used. Without this override the control would be
        /// styled as a plain ContentControl.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "This is the recommended way to define custom controls.")]
        static ShadowControl()
        {
            // Override the metadata for the content control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ShadowControl),
                new FrameworkPropertyMetadata(typeof(ShadowControl)));
        }


        /// <summary>
        /// Widths are plain doubles with no validation or coercion, so negative or NaN values are
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty LeftShadowWidthProperty = DependencyProperty.Register(
            "LeftShadowWidth", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty TopShadowWidthProperty = DependencyProperty.Register(
            "TopShadowWidth", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty RightShadowWidthProperty = DependencyProperty.Register(
            "RightShadowWidth", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty BottomShadowWidthProperty = DependencyProperty.Register(
            "BottomShadowWidth", typeof(double), typeof(ShadowControl));


        /// <summary>
        /// Strengths are not clamped here. ShadowStrengthToOpacityMaskConverter limits a value to
        /// 0..1 only when that value passes through it.
        /// </summary>
        public static readonly DependencyProperty LeftShadowStrengthProperty = DependencyProperty.Register(
            "LeftShadowStrength", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty TopShadowStrengthProperty = DependencyProperty.Register(
            "TopShadowStrength", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty RightShadowStrengthProperty = DependencyProperty.Register(
            "RightShadowStrength", typeof(double), typeof(ShadowControl));

        public static readonly DependencyProperty BottomShadowStrengthProperty = DependencyProperty.Register(
            "BottomShadowStrength", typeof(double), typeof(ShadowControl));


        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. Bindings and XAML skip them,
        /// so extra logic placed in a wrapper would not run for those callers.
        /// </summary>
        public double LeftShadowWidth { get { return (double)GetValue(LeftShadowWidthProperty); } set { SetValue(LeftShadowWidthProperty, value); } }

        public double TopShadowWidth { get { return (double)GetValue(TopShadowWidthProperty); } set { SetValue(TopShadowWidthProperty, value); } }

        public double RightShadowWidth { get { return (double)GetValue(RightShadowWidthProperty); } set { SetValue(RightShadowWidthProperty, value); } }

        public double BottomShadowWidth { get { return (double)GetValue(BottomShadowWidthProperty); } set { SetValue(BottomShadowWidthProperty, value); } }


        public double LeftShadowStrength { get { return (double)GetValue(LeftShadowStrengthProperty); } set { SetValue(LeftShadowStrengthProperty, value); } }

        public double TopShadowStrength { get { return (double)GetValue(TopShadowStrengthProperty); } set { SetValue(TopShadowStrengthProperty, value); } }

        public double RightShadowStrength { get { return (double)GetValue(RightShadowStrengthProperty); } set { SetValue(RightShadowStrengthProperty, value); } }

        public double BottomShadowStrength { get { return (double)GetValue(BottomShadowStrengthProperty); } set { SetValue(BottomShadowStrengthProperty, value); } }
    }
}
