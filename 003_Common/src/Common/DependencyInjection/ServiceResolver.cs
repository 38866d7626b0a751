using System;
namespace Common.DependencyInjection
{

    using Autofac;

    /// <summary>
    /// Service resolver where all services should be resolved through to support decoupling.
    /// </summary>
    public static class ServiceResolver
    {
        /// <summary>
        /// This is null until SetContainer runs, and any Resolve call before that throws
        /// NullReferenceException.
        /// </summary>
        private static IContainer container;

        /// <summary>
        /// Resolves the specified type.
        /// </summary>
        /// <typeparam name="T">The type to resolve.</typeparam>
        /// <returns>Resolved instance.</returns>
        public static T Resolve<T>()
            where T : class
        {
            // The "as" cast returns null instead of throwing when the resolved object is not a T.
            return container.Resolve(typeof(T)) as T;
        }

        /// <summary>
        /// Resolves the specified service type.
        /// </summary>
        /// <param name="serviceType">The type to resolve.</param>
        /// <returns>Resolved instance.</returns>
        public static object Resolve(Type serviceType)
        {
            return container.Resolve(serviceType);
        }

        /// <summary>
        /// Sets the  IoC container in one place, so the rest is decoupled from
        /// the mechanism of defining dependency mappings. This method is typically
        /// called from the App constructor only.
        /// </summary>
        /// <param name="containerToSet">The container to set.</param>
        public static void SetContainer(IContainer containerToSet)
        {
            // A later call replaces the container for every Resolve that follows it.
            container = containerToSet;
        }
    }
}
