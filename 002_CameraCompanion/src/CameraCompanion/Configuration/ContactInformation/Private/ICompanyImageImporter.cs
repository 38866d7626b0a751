/*
 * Gives, for a folder, the string that the service stores as the picture file path.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyImageImporter
    {
        Task<string> GetCompanyImageAsync(string contactInformationFolder);
    }
}
