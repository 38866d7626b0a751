/*
 * A user site setting that holds the password in its serializable form; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.Access.Password.Private
{
    public interface IPasswordSetting : IUserSiteSetting<PasswordSerializable>
    {
    }
}
