/*
 * Saves images and returns a list of strings; RemoveTempFolder clears the temporary folder.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading.Tasks;

    internal interface IImageFileService
    {
        Task<IList<string>> SaveImagesAsync(IList<Image> images);
        void RemoveTempFolder();
    }
}
