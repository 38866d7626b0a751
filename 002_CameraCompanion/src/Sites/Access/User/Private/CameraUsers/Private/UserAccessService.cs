/*
 * Runs AccountService operations across every distinct known camera and combines the per-device
 * outcomes into one answer. Each public method builds the device list afresh and starts one task
 * per device; for removal it receives a map of tasks that are already running. It then waits for
 * all of them with ContinueWhenAll before reading any result. Reads merge into one UserAccount per
 * role that says on how many cameras the account exists. Changes report the cameras whose
 * operation returned false. An empty device set is answered at once because ContinueWhenAll
 * rejects an empty task array.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.Core.Threading;
    using Telvonex.Vapix;

    using CameraCompanion.Cameras;

    using Telvonex.Core.Logging;

    internal class UserAccessService : IUserAccessService
    {
        private readonly ICameraService cameraService;
        private readonly IAccountService accountService;

        public UserAccessService(ICameraService cameraService, IAccountService accountService)
        {
            this.cameraService = cameraService;
            this.accountService = accountService;
        }

        public Task<UserAccounts> GetAccountStatesAsync()
        {
            // ToArray starts every device query before anything is awaited, so the cameras are
            // queried in parallel.
            Task<AccountStatesResult>[] resultTasks = GetDevices().Select(device => this.accountService.GetAccountStatesAsync(device)).ToArray();

            if(!resultTasks.Any())
            {
                return TaskBuilder.FromResult(new UserAccounts(
                    new UserAccount(AccountExist.OnNoCameras, false, false),
                    new UserAccount(AccountExist.OnNoCameras, false, false)));
            }

            return Task.Factory.ContinueWhenAll(resultTasks, tasks => GetAccumelatedAccountStates(tasks));
        }

        public Task<AccountOperationResult> AddOrUpdateOperatorAccountAsync(string newPassword, bool hasPtzAccess)
        {
            // Results are keyed by device so that a false result can be traced back to its
            // cameras. All update calls start while ToDictionary runs.
            Dictionary<VapixDevice, Task<bool>> results = GetDevices().ToDictionary(device => device, device => this.accountService.AddOrUpdateOperatorAccountAsync(device, newPassword, hasPtzAccess));

            if(results.Count == 0)
            {
                return TaskBuilder.FromResult(GetAccountOperationResult(results));
            }

            // Reading Result inside GetAccountOperationResult does not block because the
            // continuation runs only after every task has finished.
            return Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
        }

        public Task<AccountOperationResult> AddOrUpdateViewerAccountAsync(string newPassword, bool hasPtzAccess)
        {
            Dictionary<VapixDevice, Task<bool>> results = GetDevices().ToDictionary(device => device, device => this.accountService.AddOrUpdateViewerAccountAsync(device, newPassword, hasPtzAccess));

            if(results.Count == 0)
            {
                return TaskBuilder.FromResult(GetAccountOperationResult(results));
            }

            return Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
        }

        public async Task<AccountOperationResult> RemoveOperatorAccountAsync()
        {
            // This await covers only the user listing; the removal tasks may still be running and
            // are awaited below. An empty map means either no camera had the account or there were
            // no cameras, and it produces a result with no failures.
            Dictionary<VapixDevice, Task<bool>> results = await this.accountService.RemoveOperatorAccountsAsync(GetDevices());
            if(results.Count == 0)
            {
                return GetAccountOperationResult(results);
            }

            return await Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
        }

        public async Task<AccountOperationResult> RemoveViewerAccountAsync()
        {
            Dictionary<VapixDevice, Task<bool>> results = await this.accountService.RemoveViewerAccountsAsync(GetDevices());

            if(results.Count == 0)
            {
                return GetAccountOperationResult(results);
            }

            return await Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
        }

        private IEnumerable<VapixDevice> GetDevices()
        {
            // Cameras that share a serial number count once, so a camera listed under several
            // entries is contacted only once. The sequence is lazy and is read again from the
            // camera service on each enumeration.
            return this.cameraService.Cameras
                .Distinct((camera1, camera2) => camera1.SerialNumber == camera2.SerialNumber)
                .Select(device => new VapixDevice(device.Address, device.Port, device.Credentials));
        }

        /// <summary>
        /// A failed device is mapped back by address and port, so every camera entry at that
        /// address is reported, including entries that GetDevices dropped as duplicates.
        /// </summary>
        private AccountOperationResult GetAccountOperationResult(Dictionary<VapixDevice, Task<bool>> results)
        {
            List<Camera> failedUpdates = new List<Camera>();

            foreach(var result in results.Where(task => !task.Value.Result))
            {
                failedUpdates.AddRange(this.cameraService.Cameras.Where(camera => camera.Address == result.Key.Address && camera.Port == result.Key.Port));
            }

            return new AccountOperationResult(failedUpdates);
        }

        private static UserAccounts GetAccumelatedAccountStates(IEnumerable<Task<AccountStatesResult>> resultTasks)
        {
            // When every device failed, both roles are reported as on no cameras. An empty
            // sequence cannot reach this point because the caller returns early.
            if(resultTasks.All(task => task.Result.HasError))
            {
                Log.Info("Could not get account state from any camera.");
                return new UserAccounts(new UserAccount(AccountExist.OnNoCameras, false, false), new UserAccount(AccountExist.OnNoCameras, false, false));
            }

            // Failed devices are left out, so existence is judged only over the cameras that
            // answered.
            var successfulTasks = resultTasks.Where(task => !task.Result.HasError).Select(task => task.Result);
            UserAccount operatorAccount = GetAccountState(successfulTasks.Select(result => result.Operator));
            UserAccount viewerAccount = GetAccountState(successfulTasks.Select(result => result.Viewer));

            return new UserAccounts(operatorAccount, viewerAccount);
        }

        private static UserAccount GetAccountState(IEnumerable<AccountInfo> accounts)
        {
            // The password and PTZ flags are true if any answering camera reports them. Example:
            // with three cameras, an operator account on two of them, one of which has PTZ, gives
            // OnSomeCameras with PTZ true; the account on all three gives OnAllCameras.
            bool hasPtzaccess = accounts.Any(account => account.CanUsePtz);
            bool hasPassword = accounts.Any(account => account.HasPassword);
            if(accounts.All(account => account.Exists))
            {
                return new UserAccount(AccountExist.OnAllCameras, hasPassword, hasPtzaccess);
            }

            if(accounts.All(account => !account.Exists))
            {
                return new UserAccount(AccountExist.OnNoCameras, hasPassword, hasPtzaccess);
            }

            return new UserAccount(AccountExist.OnSomeCameras, hasPassword, hasPtzaccess);
        }
    }
}
