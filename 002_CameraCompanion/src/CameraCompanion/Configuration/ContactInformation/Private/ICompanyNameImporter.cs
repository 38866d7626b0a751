/*
 * Gives a company name for a folder; a null or empty result keeps the old name.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyNameImporter
    {
        Task<string> GetCompanyNameAsync(string folder);
    }
}
