/*
 * Service whose StartAsync begins automatic update checking and returns a task.
 */
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationStartup.Services
{
    public interface IAutomaticCheckForUpdateService
    {
        Task StartAsync();
    }
}
