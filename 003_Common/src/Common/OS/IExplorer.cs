/*
 * Contract with OpenAsync and OpenAndSelectAsync, each taking a path and an isSilent flag that
 * defaults to false.
 */
using System.Threading.Tasks;

namespace Common.OS
{
    public interface IExplorer
    {
        Task OpenAsync(string path, bool isSilent = false);

        Task OpenAndSelectAsync(string path, bool isSilent = false);
    }
}
