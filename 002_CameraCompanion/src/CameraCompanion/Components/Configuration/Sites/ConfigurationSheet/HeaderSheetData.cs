/*
 * Builds a fixed sheet entry made only of localized labels. The entry holds four configuration
 * groups, in order: camera, storage, motion and continuous recording. Each group has a title and
 * an ordered list of category labels. The order of the Add calls sets the order of the groups. The
 * order of the labels in each initializer sets the order of the categories within a group.
 */
using Services.Components.ConfigurationSheet;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    internal class HeaderSheetData : CameraSheetData
    {
        public HeaderSheetData()
            : base(null)
        {
            // Group order here fixes the order in which the groups appear in ConfigurationGroups.
            ConfigurationGroups.Add(GetCameraHeader());
            ConfigurationGroups.Add(GetStorageHeader());
            ConfigurationGroups.Add(GetMotionHeader());
            ConfigurationGroups.Add(GetContinuousHeader());
        }

        private static ConfigurationGroupData GetCameraHeader()
        {
            // The nested initializer without new calls Add on the existing CategoryData
            // collection, so that collection must already exist once the group's constructor has
            // run.
            return new ConfigurationGroupData(Resources.ConfigSheet_Camera)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Name,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_DHCP,
                    Resources.ConfigSheet_Model,
                    Resources.ConfigSheet_SerialNumber,
                    Resources.ConfigSheet_Firmware,
                    Resources.ConfigSheet_Audio,
                    Resources.ConfigSheet_RemoteAccess
                }
            };
        }

        private static ConfigurationGroupData GetStorageHeader()
        {
            // The storage title label is reused as the first category label in this group.
            return new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Storage,
                    Resources.ConfigSheet_KeepFor
                }
            };
        }

        private static ConfigurationGroupData GetMotionHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Motion)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Detector,
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules
                }
            };
        }

        private static ConfigurationGroupData GetContinuousHeader()
        {
            // This group lists the motion group's labels without the detector entry.
            return new ConfigurationGroupData(Resources.ConfigSheet_Continuous)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules
                }
            };
        }
    }
}
