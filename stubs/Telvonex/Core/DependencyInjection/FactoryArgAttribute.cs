// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.DependencyInjection): names the constructor parameter that a factory's argument is passed to.
using System;

namespace Telvonex.Core.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class FactoryArgAttribute : Attribute
    {
        public FactoryArgAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
