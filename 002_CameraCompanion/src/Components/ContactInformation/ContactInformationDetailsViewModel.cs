/*
 * Dialog view model that shows contact details as formatted text with clickable links. The parser
 * turns the raw details text into XAML, and that XAML is loaded into a WPF TextBlock whenever the
 * view reads the bound property. If the XAML fails to parse, a plain message is shown instead.
 * Links sent as the LinkCommand parameter are passed to the shell to open, and launch errors of
 * the Win32 kind are logged rather than raised.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.OS;
using CameraCompanion.Configuration.ContactInformation;

namespace CameraCompanion.Components.ContactInformation
{
    /// <summary>
    /// View model for displaying contact information details.
    /// </summary>
    class ContactInformationDetailsViewModel : ExtendedDialogViewModelBase, IContactInformationDetailsViewModel
    {
        private readonly IContactInformationParser contactInformationParser;
        private readonly IShell shell;
        private readonly string contactInformationDetailsText;

        public ContactInformationDetailsViewModel(string contactInformationDetailsText, IContactInformationParser contactInformationParser, IShell shell)
            : base()
        {
            this.shell = shell;
            this.contactInformationParser = contactInformationParser;
            this.contactInformationDetailsText = contactInformationDetailsText;

            LinkCommand = new RelayCommandAsync(LaunchLinkAsync);
        }

        public ICommand LinkCommand { get; private set; }

        public TextBlock ContactInformationDetailsTextBlock
        {
            get
            {
                // Blank or whitespace-only details give an empty TextBlock without calling the
                // parser. A new TextBlock is built on every read of this property.
                if (string.IsNullOrWhiteSpace(contactInformationDetailsText))
                {
                    return new TextBlock();
                }

                try
                {
                    string xaml = contactInformationParser.ParseDetails(contactInformationDetailsText);
                    return CreateTextBlock(xaml);
                }
                catch (XamlParseException xamlParseException)
                {
                    Log.Warn("Unable to show contact information: {0}", xamlParseException);
                    return new TextBlock { Text = Properties.Resources.ContactInformationParseFailure };
                }
            }
        }

        /// <summary>
        /// Help is hidden for this dialog, and ShowHelp throws if it is reached anyway.
        /// </summary>
        public override Visibility HelpVisibility { get { return Visibility.Collapsed; } }

        protected override void ShowHelp()
        {
            throw new NotSupportedException();
        }

        private static TextBlock CreateTextBlock(string xaml)
        {
            // Declared outside the try so the finally block can close it if creating the
            // XmlTextReader fails.
            StringReader reader = null;
            try
            {
                reader = new StringReader(xaml);
                // we need to use XmlTextReader instead of XmlReader since XmlReader doesn't have an implementation of XmlResolver which is needed for loading XAML to WPF.
                using (XmlTextReader xmlReader = new XmlTextReader(reader))
                {
                    // we have to set the reader to null since it will be disposed at the end of the using block.
                    reader = null;
                    // Input that contains a DTD is rejected rather than processed.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    // The root element of the XAML must be a TextBlock for this cast to succeed.
                    return (TextBlock)XamlReader.Load(xmlReader);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        private async Task LaunchLinkAsync(object parameter)
        {
            // Parameters that are not strings, including null, are ignored.
            string link = parameter as string;
            if (link != null)
            {
                try
                {
                    // Only a Win32Exception from starting the link is caught and logged; other
                    // exceptions propagate through the async command.
                    await shell.StartAsync(link);
                }
                catch (Win32Exception win32Exception)
                {
                    Log.Error("Failed to launch command: {0}", win32Exception);
                }
            }
        }
    }
}
