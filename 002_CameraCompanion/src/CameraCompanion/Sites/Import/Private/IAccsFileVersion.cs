/*
 * A product setting of type Version, named for the Accs file version; it adds no members.
 */
using System;
using Common.Settings;

namespace CameraCompanion.Sites.Import.Private
{
    public interface IAccsFileVersion : IProductSetting<Version>
    {
    }
}
