/*
 * Turns one property of an INotifyPropertyChanged object into an observable that emits the
 * property's current value each time that property, or every property, is reported changed. Each
 * subscription attaches its own PropertyChanged handler, and disposing the subscription detaches
 * that handler. Nothing is emitted at subscribe time.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace CameraCompanion.Components.Reactive
{
	// This class contains a number of reactive extensions to make it easier
	// to subscribe to changes in the view-model.
	public static class ObservableExtensions
	{
		public static IObservable<TResult> ToObservable<T, TResult>(this T notifier,
			Expression<Func<T, TResult>> property) where T : INotifyPropertyChanged
		{
			var memberExpression = property.Body as MemberExpression;

			if (memberExpression == null)
			{
				throw new NotSupportedException("Only use expressions that call a single property");
			}

			string propertyName = memberExpression.Member.Name;
			Func<T, TResult> getValueFunc = property.Compile();

			return Observable.Create<TResult>(observer =>
			{
				PropertyChangedEventHandler eventHandler = (sender, propertyChangedEventArgs) =>
				{
					// A null or empty property name means every property changed, so it also
					// triggers a fresh read.
					if (string.IsNullOrEmpty(propertyChangedEventArgs.PropertyName) ||
					    propertyChangedEventArgs.PropertyName == propertyName)
					{
						observer.OnNext(getValueFunc(notifier));
					}
				};

				notifier.PropertyChanged += eventHandler;
				return () => notifier.PropertyChanged -= eventHandler;
			});
		}
	}
}
