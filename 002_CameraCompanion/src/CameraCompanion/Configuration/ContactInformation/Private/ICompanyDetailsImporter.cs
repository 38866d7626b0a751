/*
 * Gives the company details text for a folder; the result is awaitable.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyDetailsImporter
    {
        Task<string> GetCompanyDetailsAsync(string folder);
    }
}
