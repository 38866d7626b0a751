/*
 * A read-write application setting that holds the serializable contact information.
 */
using Common.Settings;

namespace CameraCompanion.Configuration.ContactInformation
{
    public interface IContactInformationSetting : IApplicationSetting<ContactInformationSerializable>, IReadWriteSetting<ContactInformationSerializable>
    {
    }
}
