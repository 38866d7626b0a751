/*
 * Code-behind for a numeric up-down input that keeps two values: PresentedValue, which the step
 * buttons change and which may leave the range, and ValidValue, which only takes a presented value
 * inside Min..Max inclusive. A change to ValidValue is pushed into PresentedValue, and a presented
 * value is copied back only when it is in range, so the pair settles because the second write
 * carries an equal value. Min and Max also set the bounds of the RangeValidator element and drive
 * the CanDecrease and CanIncrease flags.
 */
using System;
using System.Windows;

namespace CameraCompanion.Components.Configuration.Customize {
  public partial class NumericControl {
    /// <summary>
    /// Only ValidValue, PresentedValue, Max and Min register change callbacks; the other properties
    /// are plain stores with no callback.
    /// </summary>
    private static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(NumericControl));
    private static readonly DependencyProperty ValidValueProperty = DependencyProperty.Register("ValidValue", typeof(int), typeof(NumericControl), new PropertyMetadata(OnValueChanged));
    private static readonly DependencyProperty PresentedValueProperty = DependencyProperty.Register("PresentedValue", typeof(int), typeof(NumericControl), new PropertyMetadata(OnPresentedValueChanged));
    private static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(int), typeof(NumericControl), new PropertyMetadata(OnMaxChanged));
    private static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(int), typeof(NumericControl), new PropertyMetadata(OnMinChanged));
    private static readonly DependencyProperty CanDecreaseProperty = DependencyProperty.Register("CanDecrease", typeof(bool), typeof(NumericControl));
    private static readonly DependencyProperty CanIncreaseProperty = DependencyProperty.Register("CanIncrease", typeof(bool), typeof(NumericControl));
    private static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(NumericControl));

    public NumericControl() {
      InitializeComponent();
    }

    public string Description {
      get {
        return (string)GetValue(DescriptionProperty);
      }
      set {
        SetValue(DescriptionProperty, value);
      }
    }

    public int ValidValue {
      get {
        return (int)GetValue(ValidValueProperty);
      }
      set {
        SetValue(ValidValueProperty, value);
      }
    }

    public int Min {
      get {
        return (int)GetValue(MinProperty);
      }
      set {
        SetValue(MinProperty, value);
      }
    }

    public int Max {
      get {
        return (int)GetValue(MaxProperty);
      }
      set {
        SetValue(MaxProperty, value);
      }
    }

    private int PresentedValue {
      get {
        return (int)GetValue(PresentedValueProperty);
      }
      set {
        SetValue(PresentedValueProperty, value);
      }
    }

    private int MaxLength {
      get {
        return (int)GetValue(MaxLengthProperty);
      }
      set {
        SetValue(MaxLengthProperty, value);
      }
    }

    private bool CanDecrease {
      get {
        return (bool)GetValue(CanDecreaseProperty);
      }
      set {
        SetValue(CanDecreaseProperty, value);
      }
    }

    private bool CanIncrease {
      get {
        return (bool)GetValue(CanIncreaseProperty);
      }
      set {
        SetValue(CanIncreaseProperty, value);
      }
    }

    private static void OnPresentedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = (NumericControl)d;
      var presentedValue = (int)e.NewValue;
      // Out-of-range values stay presented but are not committed: with Max 10 and ValidValue 10,
      // stepping up presents 11 while ValidValue stays 10 and CanIncrease stays false.
      if(presentedValue >= control.Min && presentedValue <= control.Max) {
        control.ValidValue = (int)e.NewValue;
      }
      // The flags follow ValidValue rather than the presented value, so they reflect the last
      // committed number.
      control.CanDecrease = control.ValidValue != control.Min;
      control.CanIncrease = control.ValidValue != control.Max;
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = (NumericControl)d;
      var newValue = (int)e.NewValue;
      // Skips the write when the presented value already matches, as happens when the change came
      // from OnPresentedValueChanged.
      if(newValue != control.PresentedValue) {
        control.PresentedValue = (int)e.NewValue;
      }
    }

    private static void OnMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = (NumericControl)d;
      var maxValue = (int)e.NewValue;

      // Keeps the validator's upper bound equal to Max, so its check and this control use the same
      // range.
      control.RangeValidator.MaxValue = maxValue;
      control.CanIncrease = control.ValidValue != maxValue;
      // MaxLength is the digit count of Max: for 250, Log10 gives about 2.40, plus 1 is 3.40,
      // floored to 3; for 100 it is 2 + 1 = 3. A Max of zero or below, or int.MaxValue, falls back
      // to 10, the digit count of int.MaxValue.
      if(maxValue > 0 && maxValue < int.MaxValue) {
        control.MaxLength = (int)Math.Floor((Math.Log10(maxValue) + 1));
      } else {
        control.MaxLength = 10;
      }
    }

    private static void OnMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = (NumericControl)d;
      var minValue = (int)e.NewValue;

      control.RangeValidator.MinValue = minValue;
      // Here the flag is true only while ValidValue lies strictly above the new Min.
      control.CanDecrease = control.ValidValue > minValue;
    }

    private void OnLoaded(object sender, RoutedEventArgs e) {
      // Starts the presented value from the committed one when the control loads.
      PresentedValue = ValidValue;
    }

    private void DecreaseValue(object sender, RoutedEventArgs e) {
      // Steps by one without a bound check, leaving OnPresentedValueChanged to decide whether the
      // result is committed.
      PresentedValue = PresentedValue - 1;
    }

    private void IncreaseValue(object sender, RoutedEventArgs e) {
      PresentedValue = PresentedValue + 1;
    }
  }
}
