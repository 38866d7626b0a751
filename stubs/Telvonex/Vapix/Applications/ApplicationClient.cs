// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Applications): lists, uploads, starts, stops and removes a
// camera's applications (ACAPs) through HTTP requests to its applications CGIs (list.cgi, upload.cgi, control.cgi).
using System;
using System.Collections.Generic;
using System.IO;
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
        Task<IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(VapixDevice device, CancellationToken ct);

        Task<ApplicationUploadResult> UploadApplicationAsync(VapixDevice device, Stream package, CancellationToken ct);

        Task<ApplicationControlResult> StartApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<ApplicationControlResult> StopApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<ApplicationControlResult> RemoveApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);
    }

    /// <summary>
    /// The camera answers list.cgi with an XML reply (&lt;reply result="ok"&gt;&lt;application Name= Version= Status= /&gt;...),
    /// upload.cgi (a multipart/form-data post of the package) and control.cgi (action=start|stop|remove&amp;package=NAME) with
    /// "OK" or "Error: N"; control.cgi's error 6 means that the application already runs.
    /// </summary>
    public partial class ApplicationClient : IApplicationClient
    {
        private const string Root = VapixHttp.CgiRoot + "applications/";
        private const string AlreadyRunningError = "6";
        private const string NotFoundError = "4";

        public async Task<IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(VapixDevice device, CancellationToken ct)
        {
            var text = await VapixHttp.GetTextAsync(device, Root + "list.cgi", new KeyValuePair<string, string>[0], ct).ConfigureAwait(false);
            XElement reply;
            try
            {
                reply = XElement.Parse(text);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException("Unreadable list of applications from " + device + ".", e);
            }

            if ((string)reply.Attribute("result") != "ok")
            {
                throw new VapixProtocolException("Listing the applications of " + device + " failed: " + text);
            }

            return reply.Elements("application")
                .Select(application => new CameraApplicationV2((string)application.Attribute("Name"), ReadStatus((string)application.Attribute("Status"))))
                .ToList();
        }

        public async Task<ApplicationUploadResult> UploadApplicationAsync(VapixDevice device, Stream package, CancellationToken ct)
        {
            Parameter.RequiresNotNull(package, nameof(package));

            var content = new MemoryStream();
            await package.CopyToAsync(content, ct).ConfigureAwait(false);
            var boundary = "----vapix" + Guid.NewGuid().ToString("N");
            var form = new MemoryStream();
            var head = Encoding.ASCII.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"packfil\"; filename=\"package.eap\"\r\n" +
                                               "Content-Type: application/octet-stream\r\n\r\n");
            var tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            form.Write(head, 0, head.Length);
            content.WriteTo(form);
            form.Write(tail, 0, tail.Length);

            var answer = (await VapixHttp.PostAsync(device, Root + "upload.cgi", new KeyValuePair<string, string>[0], form.ToArray(),
                "multipart/form-data; boundary=" + boundary, ct).ConfigureAwait(false)).Text.Trim();
            return ReadAnswer(answer, device) == null ? ApplicationUploadResult.Success : ApplicationUploadResult.Failed;
        }

        public Task<ApplicationControlResult> StartApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
        {
            return ControlAsync(device, "start", applicationName, ct);
        }

        public Task<ApplicationControlResult> StopApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
        {
            return ControlAsync(device, "stop", applicationName, ct);
        }

        public Task<ApplicationControlResult> RemoveApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
        {
            return ControlAsync(device, "remove", applicationName, ct);
        }

        private static async Task<ApplicationControlResult> ControlAsync(VapixDevice device, string action, string applicationName, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(applicationName, nameof(applicationName));
            var query = new[] { VapixHttp.Pair("action", action), VapixHttp.Pair("package", applicationName) };
            var answer = (await VapixHttp.GetTextAsync(device, Root + "control.cgi", query, ct).ConfigureAwait(false)).Trim();
            var error = ReadAnswer(answer, device);
            if (error == null)
            {
                return ApplicationControlResult.Success;
            }

            return error == AlreadyRunningError ? ApplicationControlResult.ApplicationAlreadyRunning
                : error == NotFoundError ? ApplicationControlResult.NotFound : ApplicationControlResult.Failed;
        }

        /// <summary>Null for "OK", the error code of "Error: N".</summary>
        private static string ReadAnswer(string answer, VapixDevice device)
        {
            if (answer == "OK")
            {
                return null;
            }

            if (answer.StartsWith("Error:", StringComparison.Ordinal))
            {
                return answer.Substring("Error:".Length).Trim();
            }

            throw new VapixProtocolException("Unexpected answer from " + device + ": " + answer);
        }

        private static ApplicationStatus ReadStatus(string status)
        {
            switch (status)
            {
                case "Running":
                    return ApplicationStatus.Running;
                case "Stopped":
                case "Idle":
                    return ApplicationStatus.Stopped;
                default:
                    throw new VapixProtocolException("Unknown application status '" + status + "'.");
            }
        }
    }

    public class CameraApplicationV2
    {
        public CameraApplicationV2(string name, ApplicationStatus status)
        {
            Name = name;
            Status = status;
        }

        public string Name { get; private set; }

        public ApplicationStatus Status { get; private set; }
    }

    public enum ApplicationStatus
    {
        NotInstalled,
        Running,
        Stopped,
        Licensed
    }

    public enum ApplicationUploadResult
    {
        Success,
        Failed,

        /// <summary>The name the older callers give <see cref="Success"/>.</summary>
        Ok = Success
    }

    public enum ApplicationControlResult
    {
        Success,
        ApplicationAlreadyRunning,
        Failed,

        /// <summary>The device has no application of that name (error 4).</summary>
        NotFound,

        /// <summary>The names the older callers give <see cref="Success"/> and <see cref="ApplicationAlreadyRunning"/>.</summary>
        Ok = Success,
        AlreadyStarted = ApplicationAlreadyRunning
    }
}
