/*
 * Contract marked SingleInstance that exposes a read-only CurrentSiteName string.
 */
using Telvonex.Core.DependencyInjection;

namespace Common.Settings
{
    [SingleInstance]
    public interface ISettingsSiteService
    {
        string CurrentSiteName { get; }
    }
}
