/*
 * Contract with a single parameterless ConfigureServicePoint call.
 */
namespace Common.Net
{
    public interface IServicePointConfigurator
    {
        void ConfigureServicePoint();
    }
}
