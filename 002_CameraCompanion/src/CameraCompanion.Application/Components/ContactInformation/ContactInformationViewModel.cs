namespace CameraCompanion.Components.ContactInformation
{
    using System;
    using CameraCompanion.Configuration.ContactInformation;
    using System.Windows;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// View model for the contact information dialog.
    /// </summary>
    internal class ContactInformationViewModel : ExtendedDialogViewModelBase, IContactInformationViewModel
    {
        private readonly IContactInformationDetailsViewModel contactInformationDetailsViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactInformationViewModel" /> class.
        /// </summary>
        /// <param name="contactInformationParameters">View model data</param>
        /// <param name="contactInformationDetailsViewModelProvider">
        /// <see cref="IContactInformationDetailsViewModel"/> provider
        /// </param>
        public ContactInformationViewModel(
            ContactInformationViewModelData contactInformationParameters,
            Func<string, IContactInformationDetailsViewModel> contactInformationDetailsViewModelProvider)
        {
            // The details view model is created once from the initial details string and is only
            // exposed afterwards.
            contactInformationDetailsViewModel =
                contactInformationDetailsViewModelProvider(
                    contactInformationParameters.ContactInformationDetails);

            // These are stored through the base class property store, like the property getters
            // and setters below.
            CompanyName = contactInformationParameters.CompanyName;
            PictureFilePath = contactInformationParameters.PictureFilePath;
        }

        /// <summary>
        /// Gets or sets the name of the company to associate with the contact information
        /// </summary>
        public string CompanyName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the picture file path to associate with the contact information
        /// </summary>
        public string PictureFilePath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Visibility of the help button.
        /// </summary>
        public override Visibility HelpVisibility
        {
            // The help button is hidden because ShowHelp cannot be used here.
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets the contact information details view model.
        /// </summary>
        public IContactInformationDetailsViewModel ContactInformationDetailsViewModel
        {
            get { return contactInformationDetailsViewModel; }
        }

        /// <summary>
        /// This action is not allowed in this dialog.
        /// </summary>
        protected override void ShowHelp()
        {
            // This is unreachable through the UI while HelpVisibility is Collapsed.
            throw new NotSupportedException();
        }
    }
}
