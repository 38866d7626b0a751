/*
 * Runs a synchronous or asynchronous action only while the site limit is not reached, with a host
 * view model passed along.
 */
namespace CameraCompanion.Sites
{
    using System;
    using System.Threading.Tasks;

    using Telvonex.UI.Mvvm;

    internal interface ISiteLimitService
    {
        void InvokeIfSiteLimitNotReached(Action action, IViewModelBase hostViewModel);
        Task InvokeIfSiteLimitNotReachedAsync(Func<Task> asyncAction, IViewModelBase hostViewModel);
    }
}
