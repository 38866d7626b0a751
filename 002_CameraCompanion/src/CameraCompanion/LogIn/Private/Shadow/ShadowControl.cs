/*
 * A content control with no logic of its own. It exposes a width and a strength for each of its
 * four sides as dependency properties, so a template or style can bind to them. The static
 * constructor registers all eight properties and overrides the default style key, so a style keyed
 * to this type is used.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.LogIn.Private.Shadow
{
    internal class ShadowControl : ContentControl
    {
        /// <summary>
        /// The width properties are registered without metadata, so each defaults to 0.0. None has
        /// a change callback, coercion or validation, so any double, including negative or NaN, is
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty LeftShadowWidthProperty;
        public static readonly DependencyProperty TopShadowWidthProperty;
        public static readonly DependencyProperty RightShadowWidthProperty;
        public static readonly DependencyProperty BottomShadowWidthProperty;

        /// <summary>
        /// Strength properties also default to 0.0 and are not limited here.
        /// ShadowStrengthToOpacityMaskConverter clamps strengths to 0..1 only when a value passes
        /// through it.
        /// </summary>
        public static readonly DependencyProperty LeftShadowStrengthProperty;
        public static readonly DependencyProperty TopShadowStrengthProperty;
        public static readonly DependencyProperty RightShadowStrengthProperty;
        public static readonly DependencyProperty BottomShadowStrengthProperty;

        [SuppressMessage(
            "Microsoft.Performance",
            "CA1810:InitializeReferenceTypeStaticFieldsInline",
            Justification = "This is the recommended way to define custom controls.")]
        static ShadowControl()
        {
            LeftShadowWidthProperty = DependencyProperty.Register(
                "LeftShadowWidth", typeof(double), typeof(ShadowControl));
            TopShadowWidthProperty = DependencyProperty.Register(
                "TopShadowWidth", typeof(double), typeof(ShadowControl));
            RightShadowWidthProperty = DependencyProperty.Register(
                "RightShadowWidth", typeof(double), typeof(ShadowControl));
            BottomShadowWidthProperty = DependencyProperty.Register(
                "BottomShadowWidth", typeof(double), typeof(ShadowControl));

            LeftShadowStrengthProperty = DependencyProperty.Register(
                "LeftShadowStrength", typeof(double), typeof(ShadowControl));
            TopShadowStrengthProperty = DependencyProperty.Register(
                "TopShadowStrength", typeof(double), typeof(ShadowControl));
            RightShadowStrengthProperty = DependencyProperty.Register(
                "RightShadowStrength", typeof(double), typeof(ShadowControl));
            BottomShadowStrengthProperty = DependencyProperty.Register(
                "BottomShadowStrength", typeof(double), typeof(ShadowControl));

            // Without this override, WPF would look up ContentControl's default style and none of
            // a ShadowControl template would apply.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ShadowControl), new FrameworkPropertyMetadata(typeof(ShadowControl)));
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. XAML and bindings set values
        /// through the property system without calling them, so logic added here would be skipped.
        /// </summary>
        public double LeftShadowWidth
        {
            get { return (double)GetValue(LeftShadowWidthProperty); }
            set { SetValue(LeftShadowWidthProperty, value); }
        }

        public double TopShadowWidth
        {
            get { return (double)GetValue(TopShadowWidthProperty); }
            set { SetValue(TopShadowWidthProperty, value); }
        }

        public double RightShadowWidth
        {
            get { return (double)GetValue(RightShadowWidthProperty); }
            set { SetValue(RightShadowWidthProperty, value); }
        }

        public double BottomShadowWidth
        {
            get { return (double)GetValue(BottomShadowWidthProperty); }
            set { SetValue(BottomShadowWidthProperty, value); }
        }

        /// <summary>
        /// Strength is kept per side, separate from width, so a side can be wide but faint or
        /// narrow but dark.
        /// </summary>
        public double LeftShadowStrength
        {
            get { return (double)GetValue(LeftShadowStrengthProperty); }
            set { SetValue(LeftShadowStrengthProperty, value); }
        }

        public double TopShadowStrength
        {
            get { return (double)GetValue(TopShadowStrengthProperty); }
            set { SetValue(TopShadowStrengthProperty, value); }
        }

        public double RightShadowStrength
        {
            get { return (double)GetValue(RightShadowStrengthProperty); }
            set { SetValue(RightShadowStrengthProperty, value); }
        }

        public double BottomShadowStrength
        {
            get { return (double)GetValue(BottomShadowStrengthProperty); }
            set { SetValue(BottomShadowStrengthProperty, value); }
        }
    }
}
