/*
 * Reads, writes, adds and removes parameters on a device. Reads take a list of names and return a
 * name-value collection, and one overload also chooses the user group. Writes take a name-value
 * collection. Only the plain read and the write let the token default; adding and removing need an
 * explicit token.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.Param;

namespace CameraCompanion.Devices.Parameters
{
    public interface IDeviceParamClient
    {
        Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct);

        Task<NameValueCollection> GetParametersAsync(VapixDevice device, IList<string> parameters, CancellationToken ct = default);

        Task SetParametersAsync(VapixDevice device, NameValueCollection parameters, CancellationToken ct = default);

        /// <summary>Adds a group from the template (param.cgi action=add); the name of the new group (S3).</summary>
        Task<string> AddParametersAsync(VapixDevice device, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct);

        Task RemoveParametersAsync(VapixDevice device, IList<string> parameters, CancellationToken ct);
    }
}
