/*
 * Clears a FrameworkElement's DataContext when it unloads, once the attached flag
 * IsUnloadRemovingDataContext has been set to true on it. Setting the flag hooks one shared static
 * handler to Unloaded. That handler nulls the DataContext and unhooks itself, so each subscription
 * clears the context only once.
 */
using System.Windows;

namespace CameraCompanion.Common.UI.Behaviors
{
    public static class DataContextBehaviors
    {
        public static readonly DependencyProperty IsUnloadRemovingDataContextProperty =
            DependencyProperty.RegisterAttached("IsUnloadRemovingDataContext", typeof(bool), typeof(DataContextBehaviors), new PropertyMetadata(IsUnloadRemovingDataContextPropertyChanged));

        public static bool GetIsUnloadRemovingDataContext(DependencyObject target)
        {
            return (bool)target.GetValue(IsUnloadRemovingDataContextProperty);
        }

        public static void SetIsUnloadRemovingDataContext(DependencyObject target, bool value)
        {
            target.SetValue(IsUnloadRemovingDataContextProperty, value);
        }

        /// <summary>
        /// Only a change to true subscribes. A change back to false leaves an existing subscription
        /// as it is, and targets that are not FrameworkElements are ignored.
        /// </summary>
        private static void IsUnloadRemovingDataContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = d as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                frameworkElement.Unloaded += OnUnloaded;
            }
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.DataContext = null;
                // Detaching here makes the handler run once per subscription instead of on every
                // later unload.
                frameworkElement.Unloaded -= OnUnloaded;
            }
        }
    }
}
