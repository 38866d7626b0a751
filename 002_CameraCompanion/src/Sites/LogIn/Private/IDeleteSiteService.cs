/*
 * Deletes a site by its Guid id, given a host view model, and returns a bool outcome.
 */
using System;
using System.Threading.Tasks;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Sites.LogIn.Private
{
    internal interface IDeleteSiteService
    {
        Task<bool> DeleteSiteAsync(Guid id, IViewModelBase host);
    }
}
