// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): posts a probe to the WPF dispatcher every
// few seconds and warns when the UI thread answers late or not at all.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Telvonex.Core.Logging
{
    public class UIThreadMonitor : IUIThreadMonitor
    {
        private static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan LateLimit = TimeSpan.FromSeconds(1);

        private readonly object syncRoot = new object();
        private readonly Stopwatch probeWatch = new Stopwatch();
        private Dispatcher dispatcher;
        private Timer timer;
        private bool probePending;
        private bool silenceReported;

        public void Start()
        {
            var application = Application.Current;
            if (application == null)
            {
                Log.Warn("UI thread monitor not started: there is no application dispatcher");
                return;
            }

            lock (syncRoot)
            {
                if (timer != null)
                {
                    return;
                }

                dispatcher = application.Dispatcher;
                timer = new Timer(Probe, null, ProbeInterval, ProbeInterval);
            }

            Log.Info("UI thread monitor started");
        }

        private void Probe(object state)
        {
            lock (syncRoot)
            {
                if (probePending)
                {
                    if (!silenceReported && probeWatch.Elapsed > LateLimit)
                    {
                        Log.Warn("UI thread has not answered for {0:0.0} s", probeWatch.Elapsed.TotalSeconds);
                        silenceReported = true;
                    }

                    return;
                }

                probePending = true;
                silenceReported = false;
                probeWatch.Restart();
            }

            // Input priority: the probe waits behind what the user would wait behind.
            dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(Answered));
        }

        private void Answered()
        {
            TimeSpan delay;
            lock (syncRoot)
            {
                delay = probeWatch.Elapsed;
                probePending = false;
            }

            if (delay > LateLimit)
            {
                Log.Warn("UI thread answered late: after {0:0} ms", delay.TotalMilliseconds);
            }
        }
    }
}
