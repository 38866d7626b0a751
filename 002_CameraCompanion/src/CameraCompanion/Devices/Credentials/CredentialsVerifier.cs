/*
 * Finds which of several suggested credentials a device accepts by trying them all at once. Each
 * credential gets its own VapixDevice and a serial-number parameter read, and the first read to
 * succeed completes the shared result with that credential. Once every attempt has ended, a final
 * continuation passes each attempt to the result source and rethrows any failure that is neither a
 * VapixException nor a cancellation.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Param;
using Telvonex.Vapix.Parameters.Properties;
using CameraCompanion.Devices.Parameters;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Credentials
{
    public class CredentialsVerifier : ICredentialsVerifier
    {
        private readonly IDeviceParamClient paramClient;

        public CredentialsVerifier(IDeviceParamClient paramClient)
        {
            Parameter.RequiresNotNull(paramClient, nameof(paramClient));

            this.paramClient = paramClient;
        }

        public Task<NetworkCredential> GetCorrectCredentialsAsync(string address, int port, IList<NetworkCredential> suggestedCredentials, CancellationToken token = default(CancellationToken))
        {
            // Shared result for all attempts; because TrySetResult is used, the first successful
            // attempt sets the result and later successes change nothing.
            var taskSource = new TaskCompletionSource<NetworkCredential>();
            var tasks = new List<Task<NetworkCredential>>();
            foreach (var credentials in suggestedCredentials)
            {
                var taskContext = new VapixDevice(address, port, credentials, VapixSecurityMode.None, null);
                var task = 
                    CreateCredentialsTaskAsync(taskContext, token)
                    .Then(() => { taskSource.TrySetResult(taskContext.Credentials); return taskContext.Credentials; });
                tasks.Add(task);
            }

            Task.Factory.ContinueWhenAll(tasks.ToArray(), tArray => {
                foreach (var task in tArray)
                {
                    taskSource.TrySetOutcome(task);
                    ValidateTask(task);
                }
            }).FailOnFaulted();

            return taskSource.Task;
        }

        private Task CreateCredentialsTaskAsync(VapixDevice device, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<object>();
            // Cancelling the token cancels the returned task at once, even if the parameter read
            // has not yet answered.
            token.Register(() => tcs.TrySetCanceled());
            Task.Run(() =>
            {
                // Reading the serial number as the viewer group is the probe: success of this read
                // is what marks these credentials as correct.
                var task = paramClient.GetParametersAsync(device, UserGroup.ViewerGroup, new[] { Telvonex.Vapix.Parameters.Properties.System.SerialNumber }, token);
                tcs.TrySetOutcome(task);

                Log.Debug("CreateCredentialsTaskAsync. Address: {0}", device.Address);
            }, token).FailOnFaulted();

            return tcs.Task;
        }

        private static void ValidateTask(Task<NetworkCredential> task)
        {
            if (task.IsFaulted)
            {
                // Flatten unwraps nested AggregateExceptions, so the type check below sees the
                // first real failure rather than a wrapper.
                var ex = task.Exception.Flatten().InnerException;
                Log.Debug("ValidateTask");
                if (!(ex is VapixException) && !(ex is OperationCanceledException))
                {
                    throw ex;
                }
            }
        }
    }
}
