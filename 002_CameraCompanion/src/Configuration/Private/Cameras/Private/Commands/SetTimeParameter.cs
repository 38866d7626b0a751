/*
 * Holds the required, non-null host view model that the time settings command uses to own its
 * dialogs.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands
{
    internal class SetTimeParameter
    {
        public SetTimeParameter(IViewModelBase host)
        {
            Parameter.RequiresNotNull(host);
            Host = host;
        }

        public IViewModelBase Host { get; private set; }
    }
}
