/*
 * A product setting that holds its version as a string.
 */
namespace Common.Settings
{
    public interface IProductVersion : IProductSetting<string>
    {
    }
}
