/*
 * A string setting that is only read, for the operator user name; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    public interface IOperatorUserNameSetting : IReadSetting<string>
    {
    }
}
