using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Common.DependencyInjection;

namespace CameraCompanion.Components.MarkupExtensions
{
	/// <summary>
	/// This can be used to resolve a value in XAML using a service locator pattern.
	/// </summary>
	public class ProvideExtension : MarkupExtension
	{
		private readonly Type type;

		public ProvideExtension(Type type)
		{
			// The service type is resolved again each time ProvideValue runs.
			this.type = type;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var provideValueTarget = serviceProvider as IProvideValueTarget;
			// Without a target provider there is nothing to resolve against.
			if (provideValueTarget == null)
			{
				return null;
			}

			// This is necessary in case we're using a ResourceDictionary shared between
			// differents windows/UI-elements (see http://social.msdn.microsoft.com/Forums/vstudio/en-US/87daf78e-25e1-492f-aedc-558b6b0bf1f4/xamlwriterload-from-object-specified-for-property-systemwindowso).
			if (provideValueTarget.TargetObject.GetType().FullName == "System.Windows.SharedDp")
			{
				return this;
			}

			// Assumes the target is a DependencyObject; any other target throws
			// InvalidCastException.
			var dependencyObject = (DependencyObject)provideValueTarget.TargetObject;
			if (DesignerProperties.GetIsInDesignMode(dependencyObject))
			{
				// We can only return null here because if we return 'this' or pretty much anything else,
				// Blend/VS designer will think the markup extension is an IObservable and fail miserably when in design-mode.
				return null;
			}

			return ServiceResolver.Resolve(this.type);
		}
	}
}
