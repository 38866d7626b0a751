// Stand-in for the annotation library that the tree names "Property": marks a string parameter that must not be empty.
using System;

namespace Property
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class NotEmptyAttribute : Attribute
    {
    }
}
