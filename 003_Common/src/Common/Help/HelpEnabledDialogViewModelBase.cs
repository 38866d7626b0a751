namespace Common.Help
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// Dialog view model base that answers the help request by opening the help page mapped to the
    /// id given at construction.
    /// </summary>
    public abstract class HelpEnabledDialogViewModelBase : ExtendedDialogViewModelBase
    {
        private readonly HelpId helpId;
        private readonly IHelpService helpService;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpEnabledDialogViewModelBase"/> class.
        /// </summary>
        /// <param name="helpId">Enumerated value which determines the html help page that is to be launched.</param>
        /// <param name="helpService">Service which can launch help.</param>
        protected HelpEnabledDialogViewModelBase(HelpId helpId, IHelpService helpService)
        {
            this.helpService = helpService;
            this.helpId = helpId;
        }

        /// <summary>
        /// Logs the id before delegating, so each help request can be traced even when no page is
        /// mapped to it.
        /// </summary>
        protected override void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", this.helpId);

            this.helpService.ShowHelp(this, this.helpId);
        }

    }
}
