// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): calls a handler when a property of an object that
// notifies its changes changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Telvonex.UI.Mvvm
{
    public class PropertyObserver<T> where T : class, INotifyPropertyChanged
    {
        private readonly T source;
        private readonly Dictionary<string, Action<T>> handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.source = source;
            this.source.PropertyChanged += OnPropertyChanged;
        }

        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> property, Action<T> handler)
        {
            handlers[PropertyName(property)] = handler;
            return this;
        }

        public PropertyObserver<T> UnregisterHandler(Expression<Func<T, object>> property)
        {
            handlers.Remove(PropertyName(property));
            return this;
        }

        private static string PropertyName(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression names no property.", nameof(property));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of all properties (no name) goes to every handler.
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                foreach (Action<T> each in new List<Action<T>>(handlers.Values))
                {
                    each(source);
                }

                return;
            }

            if (handlers.TryGetValue(e.PropertyName, out Action<T> handler))
            {
                handler(source);
            }
        }
    }
}
