/*
 * Connects the WPF application lifecycle to an application service: startup passes the
 * command-line arguments to its Start and exit calls its Stop, with log lines around each call.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CameraCompanion.ApplicationStartup;
using Common.ExceptionHandling;

#pragma warning disable 1591

namespace CameraCompanion
{
    public partial class App
    {
        internal App()
    {
            InitializeComponent();
        }

        /// <summary>
        /// Must be assigned before the application runs, since OnStartup calls it without a null
        /// check.
        /// </summary>
        internal IApplicationService ApplicationService { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            Telvonex.Core.Logging.Log.Info("Application service is starting the application", this, "OnStartup");
            ApplicationService.Start(e.Args);
            Telvonex.Core.Logging.Log.Info("App started", this, "OnStartup");
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Telvonex.Core.Logging.Log.Info("OnExit application", this, "OnExit");

            ApplicationService.Stop();

            Telvonex.Core.Logging.Log.Info("OnExit complete", this, "OnExit");
        }
    }
}
