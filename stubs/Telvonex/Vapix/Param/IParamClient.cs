// Stand-in for the maker's library Telvonex.Vapix: reads, sets, adds and removes a device's parameters (param.cgi).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix.Param.ParameterDefinitions;

namespace Telvonex.Vapix.Param
{
    public interface IParamClient
    {
        /// <summary>All of the device's parameters, by name without "root.".</summary>
        Task<NameValueCollection> GetAllParametersAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct);

        /// <summary>The parameters of the given names or groups ("Image.*.Enabled"); those the device lacks are left out.</summary>
        Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct);

        /// <summary>Sets the parameters; a <see cref="VapixException"/> when the device sets not all of them.</summary>
        Task SetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct);

        /// <summary>Sets the parameters that the device has; the others are logged.</summary>
        Task TrySetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct);

        /// <summary>Adds a group from a template to a parent group ("Motion", "motion"), with parameters named "Motion.M.Name"; returns the new group's name ("M1").</summary>
        Task<string> AddParametersAsync(VapixDevice device, UserGroup userGroup, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct);

        /// <summary>Removes groups ("Motion.M1").</summary>
        Task RemoveParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct);

        /// <summary>The definitions of the parameters in a group (all when the filter is empty), as a tree from root.</summary>
        Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, string filter, CancellationToken ct);
    }
}
