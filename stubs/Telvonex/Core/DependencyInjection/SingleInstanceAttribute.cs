// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.DependencyInjection): marks a class or interface whose implementation the container keeps as one instance.
using System;

namespace Telvonex.Core.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class SingleInstanceAttribute : Attribute
    {
    }
}
