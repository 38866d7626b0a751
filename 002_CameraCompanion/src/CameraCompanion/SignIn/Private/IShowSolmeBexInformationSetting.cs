/*
 * A boolean application setting that can be read and written; it adds no members to its bases.
 */
using Common.Settings;

namespace CameraCompanion.SignIn.Private
{
    public interface IShowSolmeBexInformationSetting : IApplicationSetting<bool>, IReadWriteSetting<bool>
    {
    }
}
