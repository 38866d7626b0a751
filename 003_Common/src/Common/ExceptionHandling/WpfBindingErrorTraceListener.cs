/*
 * Sends WPF data-binding errors to the application log while a debugger is attached. Otherwise, it
 * clears the binding trace source's listeners. Write collects message fragments in messageBuilder
 * until WriteLine completes the message and logs it as one error.
 */
using System.Diagnostics;
using System.Text;
namespace Common.ExceptionHandling
{

    using Telvonex.Core.Logging;

    /// <summary>
    /// A listener class for listening to binding errors in WPF.
    /// </summary>
    public class WpfBindingErrorTraceListener : DefaultTraceListener
    {
        private readonly StringBuilder messageBuilder = new StringBuilder();

        /// <summary>
        /// Initializes a new instance of the <see cref="WpfBindingErrorTraceListener"/> class.
        /// </summary>
        public WpfBindingErrorTraceListener()
        {
            if (Debugger.IsAttached)
            {
                Log.Info("Debugger attached - Adding binding error listener");
                this.TraceOutputOptions = TraceOptions.None;
                // SourceLevels.Error passes only Error and Critical binding events on to the
                // listener.
                PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
                PresentationTraceSources.DataBindingSource.Listeners.Add(this);
            }
            else
            {
                Log.Info("Clearing listeners");
                // Without a debugger the instance is never registered, and Clear also drops every
                // listener already attached to the binding source.
                PresentationTraceSources.DataBindingSource.Listeners.Clear();
            }
        }

        /// <inheritdoc />
        public override void Write(string message)
        {
            this.messageBuilder.Append(message);
        }

        /// <inheritdoc />
        public override void WriteLine(string message)
        {
            this.messageBuilder.Append(message);

            string binding = this.messageBuilder.ToString();
            // Clearing after each line keeps fragments of one message from leaking into the next.
            this.messageBuilder.Clear();

            Log.Error("WPF binding error: " + binding);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.Flush();
                this.Close();

                // Detaching stops the trace source from writing to this disposed listener.
                PresentationTraceSources.DataBindingSource.Listeners.Remove(this);
            }
        }
    }
}
