// Stand-in for Microsoft's System.Windows.Interactivity (Blend SDK): the Interaction.Behaviors attached collection that attaches
// each behavior to the element it is declared on, and detaches it when removed.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>
    /// Items are typed only as Animatable, and an item that is not an IAttachedObject is kept but
    /// silently never attached, whereas the Blend SDK's collection accepts only Behavior items.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Animatable>
    {
        private DependencyObject owner;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject element)
        {
            owner = element;
            foreach (var behavior in this)
            {
                (behavior as IAttachedObject)?.Attach(element);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null)
            {
                return;
            }

            if (e.OldItems != null)
            {
                foreach (var behavior in e.OldItems)
                {
                    (behavior as IAttachedObject)?.Detach();
                }
            }

            if (e.NewItems != null)
            {
                foreach (var behavior in e.NewItems)
                {
                    (behavior as IAttachedObject)?.Attach(owner);
                }
            }
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                element.SetValue(ShadowBehaviorsProperty, behaviors);
                behaviors.Attach(element);
            }

            return behaviors;
        }
    }
}
