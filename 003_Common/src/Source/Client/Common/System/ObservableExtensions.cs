/*
 * Turns one property of an INotifyPropertyChanged object into an observable that emits the
 * property's current value on each matching change notification while subscribed.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace System
{
    public static class ObservableExtensions
    {
        public static IObservable<TResult> ToObservable<T, TResult>(this T notifier, Expression<Func<T, TResult>> property)
            where T : INotifyPropertyChanged
        {
            string propertyName;
            // Only a direct member access such as x => x.Name is accepted; any other lambda body
            // throws.
            var memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
                throw new NotSupportedException("Only use expressions that call a single property");
            propertyName = memberExpression.Member.Name;

            var getValueFunc = property.Compile();
            return Observable.Create<TResult>(
                observer =>
                    {
                        var eventHandler = new PropertyChangedEventHandler((sender, propertyChangedEventArgs) =>
                        {
                            // A null or empty property name signals that all properties changed,
                            // so it also triggers a fresh read.
                            if (String.IsNullOrEmpty(propertyChangedEventArgs.PropertyName) || propertyChangedEventArgs.PropertyName == propertyName)
                                observer.OnNext(getValueFunc(notifier));
                        });
                        notifier.PropertyChanged += eventHandler;
                        // Disposing a subscription detaches only that subscriber's own handler.
                        return () => notifier.PropertyChanged -= eventHandler;
                    });
        }
    }
}
