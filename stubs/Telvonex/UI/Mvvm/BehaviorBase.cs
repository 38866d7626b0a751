// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): base of the attached behaviors (attached through System.Windows.Interactivity's Interaction.Behaviors); holds the element it is attached to and calls Initialize/Uninitialize.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Telvonex.UI.Mvvm
{
    public abstract class BehaviorBase<T> : Animatable, System.Windows.Interactivity.IAttachedObject where T : DependencyObject
    {
        DependencyObject System.Windows.Interactivity.IAttachedObject.AssociatedObject
        {
            get { return AssociatedObject; }
        }

        private T associatedObject;

        protected T AssociatedObject
        {
            get
            {
                ReadPreamble();
                return associatedObject;
            }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, associatedObject))
            {
                return;
            }

            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }

            T element = dependencyObject as T;
            if (element == null)
            {
                throw new InvalidOperationException(string.Format("The behavior needs an element of type {0}.", typeof(T).Name));
            }

            WritePreamble();
            associatedObject = element;
            WritePostscript();
            Initialize();
        }

        public void Detach()
        {
            if (associatedObject == null)
            {
                return;
            }

            Uninitialize();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Uninitialize()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }
}
