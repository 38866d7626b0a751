/*
 * Date picker contract, marked SingleInstance: the current date with its display string, commands
 * for the next day, the previous day and refresh, a DateChanged event, and a flag for whether the
 * next day can be chosen.
 */
namespace CameraCompanion.Recordings.ToolBar
{
    using Telvonex.Core.DependencyInjection;
    using Telvonex.UI.Mvvm;
    using System;
    using System.Threading.Tasks;

    [SingleInstance]
    internal interface IDatePickerControlViewModel : IViewModelBase
    {
        event EventHandler DateChanged;

        DateTime CurrentDate { get; set; }

        string DateString { get; }

        RelayCommandAsync NextDayCommandAsync { get; }

        RelayCommandAsync PreviousDayCommandAsync { get; }

        RelayCommandAsync RefreshCommandAsync { get; }

        DateTime TomorrowDate { get; }

        bool IsNextDaySelectable { get; }

        Task RefreshAsync();
    }
}
