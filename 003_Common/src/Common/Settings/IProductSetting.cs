/*
 * Generic contract marked SingleInstance that exposes a read-only Value of type T.
 */
using Telvonex.Core.DependencyInjection;

namespace Common.Settings
{
    [SingleInstance]
    public interface IProductSetting<T>
    {
        T Value { get; }
    }
}
