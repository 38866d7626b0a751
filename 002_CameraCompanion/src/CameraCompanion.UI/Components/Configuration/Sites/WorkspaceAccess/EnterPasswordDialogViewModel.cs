/*
 * Checks an entered password against the password service when OK is pressed, returning false and
 * revealing the message on a mismatch. EnteredPassword is filled from the dialog's code-behind.
 */
using System.Windows;
using Telvonex.Core;
using Telvonex.Core.Logging;
using CameraCompanion.Components.Help;
using CameraCompanion.Controls;
using Services.Components.Password;

namespace CameraCompanion.Components.Configuration.Sites.WorkspaceAccess
{
    public class EnterPasswordDialogViewModel : HelpEnabledDialogViewModelBase, IEnterPasswordDialogViewModel
    {
        private readonly IPasswordService passwordService;

        public EnterPasswordDialogViewModel(IPasswordService passwordService, IHelpService helpService)
            : base(HelpId.EnterPassword, helpService)
        {
            this.passwordService = passwordService;

            MessageVisibility = Visibility.Collapsed;
        }

        public string EnteredPassword { get { return Get<string>(); } set { Set(value); } }

        public Visibility MessageVisibility { get { return Get<Visibility>(); } set { Set(value); } }

        /// <summary>
        /// Only the constructor collapses the message, so once shown it stays visible on later
        /// tries. String equality is exact and ordinal, so spaces and case count.
        /// </summary>
        protected override bool OnOk()
        {
            var passwordIsCorrect = passwordService.Password == EnteredPassword;

            if (!passwordIsCorrect)
            {
                MessageVisibility = Visibility.Visible;
            }

            return passwordIsCorrect;
        }
    }
}
