/*
 * A boolean application site setting that can be read and written; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.Access.Workspace
{
    public interface IConfigurationAccess : IApplicationSiteSetting<bool>, IReadWriteSetting<bool>
    {
    }
}
