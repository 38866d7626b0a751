using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autofac;
using Telvonex.Core.DependencyInjection;
using Common.Settings;

namespace CameraCompanion
{
    /// <summary>
    /// Builds the object graph of the program: every class of the program and of the Telvonex libraries
    /// as its interfaces and as itself, one instance where the class or an interface carries [SingleInstance].
    /// </summary>
    internal class CameraCompanionModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var assemblies = new[] { typeof(CameraCompanionModule).Assembly, typeof(SingleInstanceAttribute).Assembly };

            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => IsComponent(type) && !IsSingleInstance(type))
                .AsImplementedInterfaces()
                .AsSelf()
                .OnActivating(args => SetSettingsService(args.Context, args.Instance));

            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => IsComponent(type) && IsSingleInstance(type))
                .AsImplementedInterfaces()
                .AsSelf()
                .SingleInstance()
                .OnActivating(args => SetSettingsService(args.Context, args.Instance));

            // A generic class the container can make (Progress<T>) serves each closed form of its generic interfaces of the
            // program and the Telvonex libraries; a closed registration of the same service comes first.
            builder.RegisterAssemblyOpenGenericTypes(assemblies)
                .Where(IsGenericComponent)
                .As(type => type.GetInterfaces()
                    .Where(service => service.IsGenericType && assemblies.Contains(service.Assembly))
                    .Select(service => service.GetGenericTypeDefinition()))
                .AsSelf();
        }

        private static bool IsComponent(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Attribute).IsAssignableFrom(type)
                && !typeof(Exception).IsAssignableFrom(type) && !typeof(Module).IsAssignableFrom(type)
                && !type.IsDefined(typeof(CompilerGeneratedAttribute), false)
                && HasLoadableConstructors(type);
        }

        /// <summary>
        /// A generic component has a public constructor that takes only services (the settings' generic bases, which take
        /// their value, are not components).
        /// </summary>
        private static bool IsGenericComponent(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Attribute).IsAssignableFrom(type)
                && !typeof(Exception).IsAssignableFrom(type)
                && !type.IsDefined(typeof(CompilerGeneratedAttribute), false)
                && HasLoadableConstructors(type)
                && type.GetConstructors().Any(constructor => constructor.GetParameters().All(parameter => parameter.ParameterType.IsInterface));
        }

        /// <summary>
        /// A component has a public constructor. As the scan leaves out types it cannot load, it leaves out those whose
        /// constructors name a type of an assembly that is not there.
        /// </summary>
        private static bool HasLoadableConstructors(Type type)
        {
            try
            {
                var constructors = type.GetConstructors();
                return constructors.Length > 0 && constructors.All(constructor => constructor.GetParameters() != null);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        private static bool IsSingleInstance(Type type)
        {
            return type.IsDefined(typeof(SingleInstanceAttribute), false)
                || type.GetInterfaces().Any(i => i.IsDefined(typeof(SingleInstanceAttribute), false));
        }

        private static void SetSettingsService(IComponentContext context, object instance)
        {
            var setting = instance as ISetting;
            if (setting != null)
            {
                setting.SetSettingsService(context.Resolve<ISettingsService>());
            }
        }
    }
}
