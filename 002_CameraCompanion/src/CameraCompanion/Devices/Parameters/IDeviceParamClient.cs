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
    }
}
