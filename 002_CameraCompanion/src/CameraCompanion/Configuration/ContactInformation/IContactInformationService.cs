/*
 * Declares one awaitable operation that imports the contact information.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation
{
    public interface IContactInformationService
    {
        Task ImportContactInformationAsync();
    }
}
