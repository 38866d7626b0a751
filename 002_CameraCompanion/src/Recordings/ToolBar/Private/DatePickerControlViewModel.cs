/*
 * Holds the day shown in the recordings view and starts a recording search for that day whenever
 * it changes or a refresh is requested. Date changes come from the CurrentDate setter and the next
 * and previous day commands. Refreshes come from the refresh command or from F5 while the view is
 * loaded. Each path cancels the previous search through a shared CancellationTokenSource, then
 * searches the local day, converted to a UTC interval, on a background thread. DateChanged is
 * raised only when the date actually changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Common.KeyboardManagement;

namespace CameraCompanion.Recordings.ToolBar.Private
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "CancellationTokenSource does not need disposing.")]
    internal class DatePickerControlViewModel : ViewModelBase, IDatePickerControlViewModel
    {
        private static readonly KeyGesture RefreshGesture = new KeyGesture(Key.F5, ModifierKeys.None);

        public event EventHandler DateChanged;
        private readonly IRecordingService recordingService;
        private readonly IGlobalKeyboardService keyboardService;
        private DateTime currentDate;

        private CancellationTokenSource cts = new CancellationTokenSource();

        public DatePickerControlViewModel(IRecordingService recordingService, ITimeSource timeSource, IGlobalKeyboardService keyboardService)
        {
            this.recordingService = recordingService;
            this.keyboardService = keyboardService;
            // Starts on today's local date, with the time part dropped.
            this.currentDate = timeSource.GetLocalTime().Date;

            this.NextDayCommandAsync = new RelayCommandAsync(NextDayAsync, () => this.IsNextDaySelectable);
            this.PreviousDayCommandAsync = new RelayCommandAsync(PreviousDayAsync);
            this.RefreshCommandAsync = new RelayCommandAsync(RefreshAsync);
        }

        public DateTime TomorrowDate
        {
            get { return Get<DateTime>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        public DateTime CurrentDate
        {
            get
            {
                return currentDate;
            }
            set
            {
                // Not awaited. SetDateAsync assigns currentDate before its first await, so the
                // getter already returns the new day when the setter returns, while the search
                // goes on in the background. The time of day is discarded.
                SetDateAsync(value.Date).FailOnFaulted();
            }
        }

        public bool IsNextDaySelectable => this.CurrentDate < DateTime.Today.ToUniversalTime();

        public string DateString
        {
            get { return CurrentDate.ToString("ddd dd MMM yyyy", System.Globalization.CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// Command that causes the UI to switch to the next day.
        /// </summary>
        public RelayCommandAsync NextDayCommandAsync
        {
            get; private set;
        }

        /// <summary>
        /// Command that causes the UI to switch to previous day.
        /// </summary>
        public RelayCommandAsync PreviousDayCommandAsync
        {
            get; private set;
        }

        /// <summary>
        /// Command that causes the UI to refresh the current view.
        /// </summary>
        public RelayCommandAsync RefreshCommandAsync
        {
            get; private set;
        }

        public override void OnLoaded()
        {
            this.keyboardService.RegisterKeyListener(
                RefreshGesture,
                () =>
                {
                    RefreshAsync().FailOnFaulted();
                    return false; // Don't let going on with other key listeners.
                });
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.keyboardService.UnregisterKeyListener(RefreshGesture);
        }

        public async Task RefreshAsync()
        {
            // TomorrowDate is only updated here, as the start of the next local day in UTC.
            this.TomorrowDate = DateTime.Today.AddDays(1).ToUniversalTime();

            CancelOngoingSearches();
            // The token is read inside the lambda, so the search gets whichever source is current
            // when the background task starts.
            await Task.Run(() => this.recordingService.Search(GetInterval(CurrentDate), this.cts.Token));
        }

        private static Timeline.DateTimeInterval GetInterval(DateTime day)
        {
            // Local midnight to the next local midnight, in UTC; e.g. at UTC+2 a day becomes 22:00
            // UTC of the previous day up to 22:00 UTC of that day.
            var start = day.Date.ToUniversalTime();
            var stop = day.Date.AddDays(1).ToUniversalTime();
            return new Timeline.DateTimeInterval(start, stop);
        }

        private void CancelOngoingSearches()
        {
            // Cancelling signals any search holding the old token. A cancelled source cannot be
            // reset, so a fresh one is created for the next search.
            this.cts.Cancel();
            this.cts = new CancellationTokenSource();
        }

        private async Task NextDayAsync()
        {
            await this.SetDateAsync(this.CurrentDate.AddDays(1));
        }

        private async Task PreviousDayAsync()
        {
            await this.SetDateAsync(this.CurrentDate.AddDays(-1));
        }

        private async Task SetDateAsync(DateTime newDate)
        {
            // Setting the same day again does nothing: no notification, no cancelling, no search
            // and no DateChanged.
            if (this.currentDate != newDate)
            {
                this.currentDate = newDate;
                NotifyAllPropertiesChanged();

                CancelOngoingSearches();

                // Run this bit of code asyncronously so that showing the new view (and setting initial search results)
                // doesn't have to wait for the background operations to finish.
                await Task.Run(() =>
                {
                    // DateChanged is raised on a thread-pool thread, before the search starts, so
                    // handlers run off the UI thread.
                    OnDateChanged();
                    this.recordingService.Search(GetInterval(this.currentDate), this.cts.Token);
                });
            }
        }

        private void OnDateChanged()
        {
            if (DateChanged != null) DateChanged(this, EventArgs.Empty);
        }
    }
}
