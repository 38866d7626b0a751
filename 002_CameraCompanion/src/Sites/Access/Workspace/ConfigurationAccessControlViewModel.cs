/*
 * Exposes to a view whether configuration is protected, backed by the shared configuration access
 * flag, and follows changes to the site password. While the view is loaded it listens to the
 * password service. When the password is removed it turns protection off, and after any password
 * change it refreshes every bound property so both visibility values are read again.
 */
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Sites.Access.Password;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Sites.Access.Workspace
{
   internal class ConfigurationAccessControlViewModel : ViewModelBase, IConfigurationAccessControlViewModel
   {
      private readonly IConfigurationAccess configurationAccess;
      private readonly IChangePasswordService changePasswordService;

      public ConfigurationAccessControlViewModel(IConfigurationAccess configurationAccess, IChangePasswordService changePasswordService)
      {
         Parameter.RequiresNotNull(configurationAccess);
         Parameter.RequiresNotNull(changePasswordService);

         this.configurationAccess = configurationAccess;
         this.changePasswordService = changePasswordService;
      }

      /// <summary>
      /// Shown only while configuration protection is on; the flag is read on every get.
      /// </summary>
      public Visibility ControlVisibility
      {
         get
         {
            if (!this.configurationAccess.Value)
            {
               return Visibility.Collapsed;
            }

            return Visibility.Visible;
         }
      }

      /// <summary>
      /// The information is shown when the site has no password and hidden once one is set.
      /// </summary>
      public Visibility PasswordInformationVisibility
      {
         get
         {
            if (this.IsSitePasswordProtected)
            {
               return Visibility.Collapsed;
            }

            return Visibility.Visible;
         }
      }

      public bool IsConfigurationProtected
      {
         get
         {
            return this.configurationAccess.Value;
         }

         set
         {
            Log.Info("Setting configuration workspace protected to {0}", value);
            this.configurationAccess.Value = value;
            // Both visibilities depend on the flag, so every property is refreshed rather than
            // only this one.
            this.NotifyAllPropertiesChanged();
         }
      }

      public bool IsSitePasswordProtected
      {
         get
         {
            return this.changePasswordService.IsPasswordProtected;
         }
      }

      public override void OnLoaded()
      {
         base.OnLoaded();
         // Subscribing on load and unsubscribing the same handler on unload keeps handlers from
         // piling up across repeated loads.
         this.changePasswordService.PasswordChanged += this.PasswordChanged;
      }

      public override void OnUnloaded()
      {
         base.OnUnloaded();
         this.changePasswordService.PasswordChanged -= this.PasswordChanged;
      }

      private void PasswordChanged(object sender, PasswordChangedEventArgs e)
      {
         if (e.IsPasswordRemoved)
         {
            // Protection is not kept without a site password; going through the setter writes the
            // flag, logs and notifies.
            this.IsConfigurationProtected = false;
         }

         // Also runs when a password is set or changed, so PasswordInformationVisibility follows
         // the new state.
         this.NotifyAllPropertiesChanged();
      }
   }
}
