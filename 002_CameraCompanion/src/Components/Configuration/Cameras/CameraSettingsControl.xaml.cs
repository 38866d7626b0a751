/*
 * Moves keyboard focus back to the selected row of a list after an item has been removed from it.
 * A removal arms a trigger, and the next time focus enters the owning window, the selected item's
 * container is focused. The trigger then re-arms, until the list unloads. A static class handler
 * also lets mouse-wheel events from any ListView keep bubbling after being handled.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
// using CameraCompanion.UIResources.Extensions; (TryFindWindowOwner is System.Windows.VisualTreeHelperExtensions, 003_Common)
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// Interaction logic for CameraSettingsControl.xaml
    /// </summary>
    public partial class CameraSettingsControl
    {
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "RegisterClassHandler should be called before any instance level handlers.")]
        static CameraSettingsControl()
        {
            // Registered in the static constructor so it runs before instance handlers; passing
            // true makes it receive wheel events a ListView already marked handled.
            EventManager.RegisterClassHandler(
                typeof(ListView),
                MouseWheelEvent,
                new MouseWheelEventHandler((s, args) =>
                {
                    // Clearing Handled lets the wheel event continue to ancestors, such as an
                    // enclosing scroll viewer.
                    args.Handled = false;
                }), 
                true);
        }

        public CameraSettingsControl()
        {
            InitializeComponent();
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This is called from XAML")]
        private void List_OnLoaded(object sender, RoutedEventArgs e)
        {
            var list = (ListView)sender;
            var notifyingCollection = (INotifyCollectionChanged)list.ItemsSource;
            var ownerWindow = list.TryFindWindowOwner();
            // Only Remove actions arm the trigger; adds, moves and resets are ignored.
            var triggerOn = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(ev => notifyingCollection.CollectionChanged += ev, ev => notifyingCollection.CollectionChanged -= ev)
                .Where(ev => ev.EventArgs.Action == NotifyCollectionChangedAction.Remove);

            // Only changes where focus enters the window (new value true) count.
            var triggerOff = Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(ev => ownerWindow.IsKeyboardFocusWithinChanged += ev, ev => ownerWindow.IsKeyboardFocusWithinChanged -= ev)
                .Where(ev => (bool)ev.EventArgs.NewValue);

            var unload = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(ev => list.Unloaded += ev, ev => list.Unloaded -= ev)
                .Take(1);

            // SkipUntil waits for a removal, Take(1) reacts to one focus return, and Repeat
            // resubscribes to wait for the next removal; TakeUntil ends everything on the first
            // Unloaded.
            triggerOff.SkipUntil(triggerOn)
                .Take(1)
                .Repeat()
                .TakeUntil(unload)
                .Subscribe(ev =>
                {
                    FocusSelectedItem(list);
                });
        }

        private static void FocusSelectedItem(ListView listView)
        {
            // The cast yields null when nothing is selected or no container exists for the item,
            // and then nothing is focused.
            var item = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
            if (item != null)
            {
                item.Focus();
            }
        }
    }
}
