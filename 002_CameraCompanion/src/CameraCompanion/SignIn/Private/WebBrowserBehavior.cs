/*
 * Lets bindings drive a WPF WebBrowser. Setting Address navigates, and the control's Navigating,
 * LoadCompleted and navigate-error events are forwarded to bound commands. After each navigation,
 * a handler is attached to the new document's HTML event connection point. GetWebBrowserInterface
 * uses the COM service provider on the document to reach the underlying browser automation object.
 */
using System;
using Telvonex.Core.Logging;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using Telvonex.UI.Mvvm;
using mshtml;

namespace CameraCompanion.SignIn.Private
{
    internal partial class WebBrowserBehavior : BehaviorBase<System.Windows.Controls.WebBrowser>
    {
        /// <summary>
        /// COM IServiceProvider declared locally so the HTML document can be cast to it and queried
        /// for services.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
        internal interface IServiceProvider
        {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }

        public Uri Address
        {
            get { return (Uri)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public ICommand NavigatingCommand
        {
            get { return (ICommand)GetValue(NavigatingCommandProperty); }
            set { SetValue(NavigatingCommandProperty, value); }
        }

        public ICommand ErrorNavigatingCommand
        {
            get { return (ICommand)GetValue(ErrorNavigatingCommandProperty); }
            set { SetValue(ErrorNavigatingCommandProperty, value); }
        }

        public ICommand LoadCompletedCommand
        {
            get { return (ICommand)GetValue(LoadCompletedCommandProperty); }
            set { SetValue(LoadCompletedCommandProperty, value); }
        }

        /// <summary>
        /// A change callback turns every non-null Address assignment into a navigation.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(Uri), typeof(WebBrowserBehavior),
            new PropertyMetadata(OnAddressChanged));

        public static readonly DependencyProperty NavigatingCommandProperty =
            DependencyProperty.Register("NavigatingCommand", typeof(ICommand), typeof(WebBrowserBehavior));

        public static readonly DependencyProperty ErrorNavigatingCommandProperty =
            DependencyProperty.Register("ErrorNavigatingCommand", typeof(ICommand), typeof(WebBrowserBehavior));

        public static readonly DependencyProperty LoadCompletedCommandProperty =
            DependencyProperty.Register("LoadCompletedCommand", typeof(ICommand), typeof(WebBrowserBehavior));

        /// <summary>
        /// Service id passed to QueryService to obtain the browser object that hosts the document.
        /// </summary>
        private static readonly Guid SIDWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        protected override void Initialize()
        {
            // Each navigation produces a new document, so the HTML event sink is attached again in
            // Navigated rather than once here.
            AssociatedObject.Navigated += Navigated;
            AssociatedObject.Navigating += Navigating;
            AssociatedObject.LoadCompleted += LoadCompleted;
            AssociatedObject.LoadCompleted += SubscribeToNavigateErrorEvent;
        }

        private void Navigated(object sender, NavigationEventArgs navigationEventArgs)
        {
            SetupCustomEventHandler(AssociatedObject.Document as HTMLDocument);
        }

        private static void OnAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Log.Info("Address changed to: {0}", e.NewValue);
            var uri = e.NewValue as Uri;
            // Setting Address to null only logs; it does not stop or clear the current page.
            if (uri == null)
            {
                return;
            }

            var webBrowserBehavior = (WebBrowserBehavior)sender;
            try
            {
                // A disposed control or a failing COM navigation is ignored; the Address property
                // keeps the new value either way.
                webBrowserBehavior.AssociatedObject.Navigate(uri);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (COMException)
            {
            }
        }

        private static void SetupCustomEventHandler(HTMLDocument document)
        {
            // Finds the HTMLDocumentEvents2 connection point on the document and connects a new
            // HtmlEventHandler sink to it.
            var container = (IConnectionPointContainer)document;
            var guid = typeof(HTMLDocumentEvents2).GUID;
            container.FindConnectionPoint(ref guid, out var connectionPoint);
            connectionPoint.Advise(new HtmlEventHandler(), out _);
        }

        private void Navigating(object sender, NavigatingCancelEventArgs eventArgs)
        {
            // Passes the target URI and a callback that sets Cancel, so the bound command can stop
            // this navigation. The command is optional.
            NavigatingCommand?.Execute(new NavigatingData(eventArgs.Uri, () => eventArgs.Cancel = true));
        }

        private void LoadCompleted(object sender, NavigationEventArgs navigationEventArgs)
        {
            // Unlike NavigatingCommand, this command is invoked without a null check, so it has to
            // be bound.
            LoadCompletedCommand.Execute(null);
        }

        private SHDocVw.WebBrowser GetWebBrowserInterface()
        {
            // Returns null before the control is attached or before any document has loaded, since
            // QueryService needs a document.
            if (AssociatedObject == null || AssociatedObject.Document == null)
            {
                return null;
            }

            var serviceProvider = (IServiceProvider)AssociatedObject.Document;
            var serviceGuid = SIDWebBrowserApp;
            var iid = typeof(SHDocVw.WebBrowser).GUID;

            return (SHDocVw.WebBrowser)serviceProvider.QueryService(ref serviceGuid, ref iid);
        }
    
        private void NavigateError(object pdisp, ref object url, ref object frame, ref object statuscode, ref bool cancel)
        {
            // Matches the browser's NavigateError event signature; it ignores the URL, status and
            // cancel arguments and only runs the bound command.
            ErrorNavigatingCommand.Execute(null);
        }

        private async Task DisposeBrowserAsync()
        {
            // The browser is disposed only after a five-second delay.
            await Task.Delay(TimeSpan.FromSeconds(5));

            AssociatedObject.Dispose();
        }
    }
}
