/*
 * Backs a password prompt that lets the dialog confirm only when the typed text matches the
 * password held by the password service. The error message starts hidden and becomes visible after
 * a failed attempt; nothing here hides it again.
 */
using System.Windows;
using CameraCompanion.Sites.Access.Password;
using Common.Help;

namespace CameraCompanion.Sites.Access.Workspace
{
   internal class EnterPasswordDialogViewModel : HelpEnabledDialogViewModelBase, IEnterPasswordDialogViewModel
   {
      private readonly IPasswordService passwordService;

      public EnterPasswordDialogViewModel(IPasswordService passwordService, IHelpService helpService)
         : base(HelpId.SiteProtection, helpService)
      {
         this.passwordService = passwordService;
         this.MessageVisibility = Visibility.Collapsed;
      }

      public string EnteredPassword
      {
         get
         {
            return this.Get<string>();
         }
         set
         {
            this.Set(value);
         }
      }

      public Visibility MessageVisibility
      {
         get
         {
            return this.Get<Visibility>();
         }
         set
         {
            this.Set(value);
         }
      }

      protected override bool OnOk()
      {
         // Plain string equality, so a null entry never matches a non-null password; false reports
         // a failed confirmation to the base class.
         bool success = this.passwordService.Password == this.EnteredPassword;
         if (!success)
         {
            this.MessageVisibility = Visibility.Visible;
         }

         return success;
      }
   }
}
