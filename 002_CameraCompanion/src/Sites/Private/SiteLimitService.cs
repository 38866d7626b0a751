/*
 * Guards work that adds sites behind a fixed cap on the number of stored sites. Callers pass the
 * work, as an action or as a task, plus the view model that hosts the message. When the count
 * already meets the cap, the work is skipped and an informational message box is shown instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CameraCompanion.Properties;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Sites.Private
{
   internal class SiteLimitService : ISiteLimitService
   {
      /// <summary>
      /// Compared with &gt;=, so once 100000 sites exist no further action runs; the same value is
      /// formatted into the message text.
      /// </summary>
      private const int SiteLimit = 100000;

      private readonly ISiteList siteList;
      private readonly IViewService viewService;

      public SiteLimitService(ISiteList siteList, IViewService viewService)
      {
         this.siteList = siteList;
         this.viewService = viewService;
      }

      public void InvokeIfSiteLimitNotReached(Action action, IViewModelBase hostViewModel)
      {
         if (LimitReached())
         {
            ShowSiteLimitReachedMessage(hostViewModel);
         }
         else
         {
            action.Invoke();
         }
      }

      /// <summary>
      /// When the limit is hit, the returned task completes at once; otherwise it completes with
      /// the supplied task, and any exception surfaces through the await.
      /// </summary>
      public async Task InvokeIfSiteLimitNotReachedAsync(Func<Task> asyncAction, IViewModelBase hostViewModel)
      {
         if (LimitReached())
         {
            ShowSiteLimitReachedMessage(hostViewModel);
         }
         else
         {
            await asyncAction.Invoke();
         }
      }

      private bool LimitReached()
      {
         return (this.siteList.Value.Count >=  SiteLimit);
      }

      private void ShowSiteLimitReachedMessage(IViewModelBase hostViewModel)
      { 
         this.viewService.ShowMessageBox(
         hostViewModel, 
            Resources.LogInControlViewModel_SiteLimitReached.FormatUI(SiteLimit), Resources.LogInControlViewModel_SiteLimitReachedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
      }
   }
}
