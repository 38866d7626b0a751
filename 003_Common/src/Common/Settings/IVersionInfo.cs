/*
 * A product setting whose value is an AssemblyInfo.
 */
namespace Common.Settings
{
    public interface IVersionInfo : IProductSetting<AssemblyInfo>
    {
    }
}
