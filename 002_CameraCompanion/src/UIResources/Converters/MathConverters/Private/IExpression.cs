/*
 * Internal expression node that evaluates to a decimal from an array of argument objects.
 */
using System.Windows;

namespace CameraCompanion.UIResources.Converters.MathConverters.Private
{
#pragma warning disable 1591
    internal interface IExpression
    {
        decimal Eval(object[] args);
    }
}
