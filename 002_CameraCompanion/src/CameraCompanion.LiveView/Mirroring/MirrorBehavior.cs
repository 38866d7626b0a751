/*
 * Keeps the mirror service pointed at the video control inside the selected entry of a
 * CameraSelectionControl. When the control loads, it clears the mirror target, finds the first
 * ListBox in the control's visual tree and subscribes to its SelectionChanged event. On each
 * selection change, it finds the VideoControl inside the selected item's container and passes it
 * to the service, or null if that control is not visible. Uninitialize expects Loaded to have run
 * first, because it unsubscribes from the list box found there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Common.UI.Controls;
using CameraCompanion.Media.Video;
using Common.DependencyInjection;

namespace CameraCompanion.LiveView.Mirroring
{
    internal class MirrorBehavior : BehaviorBase<CameraSelectionControl>
    {
        private readonly IMirrorVisualService mirrorVisualService;
        private ListBox associatedListBox;

        public MirrorBehavior()
        {
            // The service is taken from the static resolver, since this parameterless constructor
            // receives nothing by injection.
            mirrorVisualService = ServiceResolver.Resolve<IMirrorVisualService>();
        }

        protected override void Initialize()
        {
            AssociatedObject.Loaded += OnControlLoaded;

            base.Initialize();
        }

        protected override void Uninitialize()
        {
            AssociatedObject.Loaded -= OnControlLoaded;
            associatedListBox.SelectionChanged -= OnSelectionChanged;

            base.Uninitialize();
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Clears any earlier target, so a control from a previous view isn't mirrored after
            // this control loads.
            mirrorVisualService.SetVideoControlToMirror(null);
            
            // GetChildOfType throws if the control's visual tree holds no ListBox.
            associatedListBox = GetChildOfType<ListBox>(AssociatedObject);
            associatedListBox.SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            var newSelection = GetSelectedListBoxItem();

            // The container is null when nothing is selected or its container has not been
            // generated. In that case the mirror keeps its previous target.
            if (newSelection == null)
            {
                return;
            }

            var videoControl = GetVideoControl(newSelection);
            
            mirrorVisualService.SetVideoControlToMirror(videoControl);
        }

        private static VideoControl GetVideoControl(DependencyObject selecListBoxItem)
        {
            var videoControl = GetChildOfType<VideoControl>(selecListBoxItem);

            // A hidden video control gives null, which clears the mirror target.
            if (videoControl.IsVisible == false)
            {
                return null;
            }
            
            return videoControl;
        }

        private FrameworkElement GetSelectedListBoxItem()
        {
            return associatedListBox.ItemContainerGenerator.ContainerFromItem(associatedListBox.SelectedItem) as
                FrameworkElement;
        }
        
        /// <summary>
        /// Searches the visual tree depth first and returns the first match in child order. Only
        /// this top-level call throws when nothing is found. The nested helper returns null, so a
        /// failure is reported once.
        /// </summary>
        private static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            Parameter.RequiresNotNull(depObj, _ => depObj);

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // If the child is not a T, the pattern variable is assigned the result of
                // searching that child's own subtree.
                if (child is T result || (result = FindChildOfType<T>(child)) != null)
                {
                    return result;
                }
            }

            throw Asserter.FailException("A child of type {0} could not be found", typeof(T));
        }

        private static T FindChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T result || (result = FindChildOfType<T>(child)) != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
