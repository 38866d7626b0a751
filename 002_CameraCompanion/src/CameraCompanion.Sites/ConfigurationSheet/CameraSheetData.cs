/*
 * Holds one camera's page of the sheet: an optional snapshot and a list of configuration groups
 * that starts empty.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System.Collections.Generic;
    using System.Drawing;

    public class CameraSheetData
    {
        private readonly Image snapshot;
        private readonly IList<ConfigurationGroupData> configurationGroups;
        
        public CameraSheetData(Image snapshot = null)
        {
            this.snapshot           = snapshot;
            configurationGroups     = new List<ConfigurationGroupData>();
        }

        public Image Snapshot => snapshot;

        /// <summary>
        /// The list itself is returned, so callers add groups through this property; only the
        /// reference is fixed.
        /// </summary>
        public IList<ConfigurationGroupData> ConfigurationGroups => configurationGroups;        
    }
}
