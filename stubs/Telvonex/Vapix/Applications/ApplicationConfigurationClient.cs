// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Applications): the first listing of a camera's applications,
// and the configuration of an application read and written through HTTP requests to the camera's applications/config.cgi.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Applications
{
    public partial interface IApplicationClient
    {
        Task<IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(VapixDevice device, CancellationToken ct);

        /// <summary>The configuration of an installed application; a <see cref="VapixException"/> when the camera has no such application.</summary>
        Task<XDocument> GetApplicationConfigurationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<ApplicationResult> SetApplicationConfigurationAsync(VapixDevice device, string applicationName, XDocument configuration, CancellationToken ct);
    }

    /// <summary>
    /// config.cgi?action=get&amp;name=NAME answers the application's configuration document; action=set&amp;name=NAME takes a
    /// posted document and answers "OK", or "Error: N": 3 the user is not an administrator, 4 no such application.
    /// </summary>
    public partial class ApplicationClient
    {
        private const string ConfigCgi = Root + "config.cgi";
        private const string NotAdministratorError = "3";

        public async Task<IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(VapixDevice device, CancellationToken ct)
        {
            return (await ListInstalledApplicationsV2Async(device, ct).ConfigureAwait(false))
                .Select(application => new CameraApplication(application.Name)).ToList();
        }

        public async Task<XDocument> GetApplicationConfigurationAsync(VapixDevice device, string applicationName, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(applicationName, nameof(applicationName));
            var query = new[] { VapixHttp.Pair("action", "get"), VapixHttp.Pair("name", applicationName) };
            var answer = (await VapixHttp.GetTextAsync(device, ConfigCgi, query, ct).ConfigureAwait(false)).Trim();
            if (answer.StartsWith("Error:", StringComparison.Ordinal))
            {
                throw new VapixException(device + " has no configuration of " + applicationName + ": " + answer);
            }

            try
            {
                return XDocument.Parse(answer);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException("Unreadable configuration of " + applicationName + " from " + device + ".", e);
            }
        }

        public async Task<ApplicationResult> SetApplicationConfigurationAsync(VapixDevice device, string applicationName, XDocument configuration,
            CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(applicationName, nameof(applicationName));
            Parameter.RequiresNotNull(configuration, nameof(configuration));
            var query = new[] { VapixHttp.Pair("action", "set"), VapixHttp.Pair("name", applicationName) };
            var answer = (await VapixHttp.PostAsync(device, ConfigCgi, query, Encoding.UTF8.GetBytes(configuration.ToString()), "text/xml", ct)
                .ConfigureAwait(false)).Text.Trim();
            var error = ReadAnswer(answer, device);
            if (error == null)
            {
                return new ApplicationResult(ApplicationErrorType.None, null);
            }

            return new ApplicationResult(error == NotAdministratorError ? ApplicationErrorType.NotAdministratorUser : ApplicationErrorType.Other, answer);
        }
    }

    public class CameraApplication
    {
        public CameraApplication(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ApplicationResult
    {
        public ApplicationResult(ApplicationErrorType errorType, string errorMessage)
        {
            ErrorType = errorType;
            ErrorMessage = errorMessage;
        }

        public bool IsSuccess
        {
            get { return ErrorType == ApplicationErrorType.None; }
        }

        public ApplicationErrorType ErrorType { get; private set; }

        public string ErrorMessage { get; private set; }
    }

    public enum ApplicationErrorType
    {
        None,
        NotAdministratorUser,

        /// <summary>The application refused the password it was given (the older callers then try the default user).</summary>
        InvalidPassword,
        Other
    }
}
