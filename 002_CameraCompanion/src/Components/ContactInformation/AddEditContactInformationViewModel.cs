/*
 * Backs a dialog where the user enters a company name, contact details and an optional picture,
 * previews them, and stores them in the contact information setting. The constructor seeds the
 * fields from the stored setting and loads the picture into a frozen in-memory bitmap. Each field
 * setter raises notifications for all properties, so the prompts and picture buttons follow the
 * values. The picture commands change only PictureFilePath and the shown image. Files on disk
 * change only in OnOk, which copies a newly chosen picture into the application data folder or
 * deletes the stored one, then writes a new settings object.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;
using Common.Help;
using Common.Settings;
using CameraCompanion.Configuration.ContactInformation;
using Help = Common.Help;

namespace CameraCompanion.Components.ContactInformation
{
    internal class AddEditContactInformationViewModel : HelpEnabledDialogViewModelBase, IAddEditContactInformationViewModel
    {
        private const string DefualtPictureExtension = ".jpg";
        private const string DefaultContactInfoFileName = "ContactInfoPicture";
        /// <summary>
        /// Text replaced in each encoder's codec name by the localized files word when building the
        /// file dialog filter.
        /// </summary>
        private const string Codec = "Codec";

        /// <summary>
        /// Joins the extension patterns of every encoder into the single all-pictures pattern.
        /// </summary>
        private const string PictureFileExtensionSeparator = ";";
        /// <summary>
        /// Separates description and pattern segments in the file dialog filter string.
        /// </summary>
        private const string ImageFormatSeparator = "|";

        private readonly IViewService viewService;
        /// <summary>
        /// Builds the preview view model from a snapshot of the current, unsaved entries each time
        /// a preview is shown.
        /// </summary>
        private readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactInformationViewModelProvider;
        /// <summary>
        /// Folder that receives the copied picture; DeletePictureAsync also removes only files
        /// whose path contains it.
        /// </summary>
        private readonly IApplicationDataPath applicationDataPath;
        private readonly IContactInformationSetting contactInformationSetting;

        public AddEditContactInformationViewModel(
            IViewService viewService, 
            Help.IHelpService helpService,
            Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider,
            IApplicationDataPath applicationDataPath,
            IContactInformationSetting contactInformationSetting)
            : base(Help.HelpId.ContactInformationDialog, helpService)
        {
            this.viewService = viewService;
            this.contactInformationViewModelProvider = contactViewModelProvider;
            this.applicationDataPath = applicationDataPath;
            this.contactInformationSetting = contactInformationSetting;

            this.SelectPictureCommand = new RelayCommand(this.SelectPicture);
            this.RemovePictureCommand = new RelayCommand(this.RemovePicture);      
            this.ClearCommand = new RelayCommand(this.Clear);                 
            // Preview is available only while the company name contains a non-whitespace
            // character.
            this.PreviewCommand = new RelayCommand(this.ShowPreview, () => !string.IsNullOrWhiteSpace(this.CompanyName));

            // The validator reads the details and picture path through delegates, so it sees their
            // values at validation time, not at construction.
            this.RegisterValidators(
                () => this.CompanyName,
                new ContactInformationValidator(() => this.ContactInformationDetails, () => this.PictureFilePath));

            this.CompanyName = this.contactInformationSetting.Value.CompanyName;
            this.ContactInformationDetails = this.contactInformationSetting.Value.ContactInformationDetails;
            this.PictureFilePath = this.contactInformationSetting.Value.PictureFilePath;
            // Runs after the path is set; an unreadable stored picture shows a message box and
            // clears the path while the dialog is being built.
            this.SetImage();
        }

        public ICommand PreviewCommand { get; private set; }

        public ICommand ClearCommand { get; private set; }

        public ICommand SelectPictureCommand { get; private set; }

        public ICommand RemovePictureCommand { get; private set; }

        public string Title
        {
            // Reads the stored setting, not the fields being edited, so the title stays the same
            // while the user types.
            get { return this.contactInformationSetting.Value.HasContactInformation ? Properties.Resources.AddEditContactInformationViewModel_EditContactInformation : Properties.Resources.AddEditContactInformationViewModel_AddContactInformation; }
        }

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        /// <value>
        /// The company name.
        /// </value>
        public string CompanyName
        {
            get { return this.Get<string>(); }
            set
            {
                this.Set(value);
                // Notifying all properties refreshes the prompt and picture visibilities that
                // derive from this value.
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets or sets the contact information details.
        /// </summary>
        /// <value>
        /// The contact information details.
        /// </value>
        public string ContactInformationDetails
        {
            get { return this.Get<string>(); }
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets or sets the picture file path.
        /// </summary>
        /// <value>
        /// The picture file path.
        /// </value>
        public string PictureFilePath
        {
            get { return this.Get<string>(); }
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets the image source which will be displayed.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public ImageSource ContactInformationImageSource
        {
            get { return this.Get<ImageSource>(); }
            private set { this.Set(value); }
        }

        public Visibility AddButtonVisibility
        {
            // Shown only while no picture file exists; the remove button is its exact opposite.
            get { return !this.PictureExists ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility RemovePictureVisibility
        {
            get { return this.PictureExists ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility CompanyNamePromptVisibility
        {
            get { return string.IsNullOrEmpty(this.CompanyName) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility ContactInformationDetailsPromptVisibility
        {
            get { return string.IsNullOrEmpty(this.ContactInformationDetails) ? Visibility.Visible : Visibility.Collapsed; }
        }

        private bool PictureExists
        {
            // Checks the disk on every read, so a file deleted outside the dialog makes the add
            // button reappear at the next notification.
            get { return !string.IsNullOrWhiteSpace(this.PictureFilePath) && File.Exists(this.PictureFilePath); }
        }

        /// <summary>
        /// Called when ok button was clicked.
        /// </summary>
        /// <returns><c>True</c> if dialog can be ok:ed <c>false</c> otherwise.</returns>
        protected override bool OnOk()
        {
            // if the CI Picture was deleted, the CI picture needs to be deleted from the temp folder to remove the reference.
            if (this.contactInformationSetting.Value.PictureFilePath != this.PictureFilePath)
            {
                // An empty path here means a stored picture was removed, so its file is deleted.
                if (string.IsNullOrEmpty(this.PictureFilePath))
                {
                    // The task is not awaited; OnOk goes on to save the new settings while the
                    // deletion runs.
                    DeletePictureAsync().FailOnFaulted();
                }
                else
                {
                    // SavePicture rewrites PictureFilePath to the copy, or to null if the source
                    // is gone, before the settings object below is built.
                    this.SavePicture();
                }
            }

            var settings = new ContactInformationSerializable()
                               {
                                   CompanyName = this.CompanyName,
                                   ContactInformationDetails = this.ContactInformationDetails,
                                   PictureFilePath = this.PictureFilePath
                               };
            // A new object replaces the whole setting; its path is read after SavePicture may have
            // changed it.
            this.contactInformationSetting.Value = settings;
            return base.OnOk();
        }

        private async Task DeletePictureAsync()
        {
            // Captured before the first await, so it is the old stored path even though OnOk
            // replaces the setting right afterwards.
            var tempPath = this.contactInformationSetting.Value.PictureFilePath;
            try
            {
                await LongRunningTask.Run(
                    () =>
                    {
                        // A null path fails File.Exists first, so Contains is never called on
                        // null; a file is deleted only when its path contains the application data
                        // path.
                        if (File.Exists(tempPath) && tempPath.Contains(this.applicationDataPath.Value))
                        {
                            File.Delete(tempPath);
                        }
                    });
            }
            catch (IOException e)
            {
                // Delete failures are logged at debug level and otherwise ignored; the settings
                // are saved regardless.
                Log.Debug("The specified file is in use or there is an open handle to it: {0}, exception: {1}", tempPath, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Debug("Caller does not have the required permission or file is read only: {0}, exception :{1}", tempPath, e.Message);
            }           
        }

        private void ShowPreview()
        {
            var contactInformationViewModelData = new ContactInformationViewModelData(this.CompanyName, this.ContactInformationDetails, this.PictureFilePath);
            var model = this.contactInformationViewModelProvider(contactInformationViewModelData);
            this.viewService.ShowDialog<ContactInformationDialog>(this, model);
        }

        private void Clear()
        {
            // Resets all fields, so confirming afterwards deletes a stored picture and saves empty
            // contact information.
            this.CompanyName = string.Empty;
            this.ContactInformationDetails = string.Empty;
            this.PictureFilePath = null;
            this.ContactInformationImageSource = null;
            this.OnPropertiesChanged(() => this.CompanyNamePromptVisibility);
            this.OnPropertiesChanged(() => this.ContactInformationDetailsPromptVisibility);
        }

        /// <summary>
        /// Select picture. Bound to browse command.
        /// </summary>
        private void SelectPicture()
        {
            Log.Info("ControlEvent - Add picture.");

            // The filter offers an all-pictures entry followed by one entry per installed image
            // encoder; browsing starts in the user's Pictures folder.
            var settings = new OpenFileDialogSettings
                {
                    DefaultExt = DefualtPictureExtension, 
                    Filter = AddEditContactInformationViewModel.GetImageFilter(), 
                    Title = Properties.Resources.AddEditContactInformationViewModel_SelectPictureDialogTitle, 
                    MultipleSelect = false, 
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                };

            if (!string.IsNullOrWhiteSpace(this.PictureFilePath))
            {
                settings.InitialDirectory = this.PictureFilePath;
            }

            var retVal = this.viewService.ShowOpenFileDialog(this, settings);
            // Only a confirmed selection changes the path; SetImage then loads it and clears the
            // path again if the file is not a readable image.
            if (retVal.Value)
            {
                this.PictureFilePath = settings.FileName;
                this.SetImage();
            }
        }

        /// <summary>
        /// Removes the picture. Bound to the remove picture button.
        /// </summary>
        private void RemovePicture()
        {
            Log.Info("ControlEvent - Remove picture.");
            // Only the path is cleared; the stored file is deleted later in OnOk, and only if the
            // dialog is confirmed.
            this.PictureFilePath = null;
            this.SetImage();
        }

        private void SavePicture()
        {
            Log.Info("Saving picture.");

            // The copy is named ContactInfoPicture plus the source's extension inside the
            // application data folder, for example logo.png gives ContactInfoPicture.png.
            var destinationFilePath = this.GetContactInfoPictureFileName(this.PictureFilePath);

            // Captured now because OnOk replaces the setting as soon as this method returns, while
            // the background copy may still be running.
            var settingsPictureFilePath = this.contactInformationSetting.Value.PictureFilePath;
            if (File.Exists(this.PictureFilePath))
            {
                var sourcePicturePath = this.PictureFilePath;
                // The path is switched to the destination before the copy completes, so the saved
                // settings point at the copy.
                this.PictureFilePath = destinationFilePath;

                LongRunningTask.Run(() =>
                {
                    // An old picture with a different name is deleted: old ContactInfoPicture.jpg
                    // and new ContactInfoPicture.png removes the jpg. A same-named file is instead
                    // overwritten by the copy below.
                    if (settingsPictureFilePath != destinationFilePath && File.Exists(settingsPictureFilePath))
                    {
                        File.Delete(settingsPictureFilePath);
                    }

                    File.Copy(sourcePicturePath, destinationFilePath, true);
                }).Catch<IOException>(e => Log.Debug("The file is in use, there is an open handle to it or there was an I/O error: {0}", e))
                  .Catch<UnauthorizedAccessException>(e => Log.Debug("The caller does not have the required permission or the file is read only: {0}", e))
                  .FailOnFaulted();
            }
            else
            {
                // A source file that vanished since it was selected leaves the contact without a
                // picture.
                this.PictureFilePath = null;
            }
        }

        /// <summary>
        /// Sets the image.
        /// </summary>
        private void SetImage()
        {
            // Unreadable, unsupported or malformed files are reported and the picture removed;
            // other exception types propagate to the caller.
            try
            {
                if (!string.IsNullOrEmpty(this.PictureFilePath) && File.Exists(this.PictureFilePath))
                {
                    this.ContactInformationImageSource = this.CreateBitmap();
                }
                else
                {
                    this.ContactInformationImageSource = null;
                }

                this.OnPropertiesChanged(() => this.ContactInformationImageSource);
            }
            catch (UnauthorizedAccessException e)
            {
                this.ErrorHandling(e);                
            }
            catch (FileFormatException e)
            {
                this.ErrorHandling(e);
            }
            catch (NotSupportedException e)
            {
                this.ErrorHandling(e);
            }
        }

        private BitmapImage CreateBitmap()
        {
            // The file is copied into memory and closed before decoding, so no handle on the
            // picture stays open and it can later be overwritten or deleted.
            MemoryStream memStream = null;
            try
            {
                memStream = new MemoryStream();

                using (Stream stream = File.OpenRead(this.PictureFilePath))
                {
                    stream.CopyTo(memStream);
                    // Rewinding is required, or decoding would start at the end of the copied data
                    // and find nothing.
                    memStream.Position = 0; 
                }

                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = memStream;
                // CacheOption None leaves the bitmap reading from StreamSource, which is why the
                // stream is handed to the image rather than closed here.
                image.CacheOption = BitmapCacheOption.None;
                image.EndInit();
                // Freezing makes the bitmap immutable and usable from any thread.
                image.Freeze();

                // Clearing the local hands the stream over to the image, so the finally block
                // closes it only when decoding threw.
                memStream = null;

                return image;
            }
            finally
            {
                if (memStream != null)
                {
                    memStream.Close();
                }
            }            
        }

        private void ErrorHandling(Exception e)
        {
            Log.Error("The file was not a valid image: {0}", e);
            this.viewService.ShowMessageBox(this, Properties.Resources.ContactInformation_InvalidImage, Properties.Resources.ContactInformation_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            // RemovePicture re-enters SetImage with a null path, which just clears the image, so
            // this recursion ends after one step.
            this.RemovePicture();
        }

        /// <summary>
        /// Gets the contact information picture name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The name of the contact information picture.</returns>
        private string GetContactInfoPictureFileName(string fileName)
        {
            // GetExtension keeps the leading dot; a source without an extension gives a file named
            // just ContactInfoPicture.
            return System.IO.Path.Combine(this.applicationDataPath.Value, DefaultContactInfoFileName + System.IO.Path.GetExtension(fileName));
        }      

        /// <summary>
        /// Gets the image filter which is used when adding a picture.
        /// </summary>
        /// <returns>A string containing the image filter.</returns>
        private static string GetImageFilter()
        {
            var imageCodecInfos = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            var imageFilter = new StringBuilder();
            var formatBuilder = new StringBuilder();
            var pictureFileFormatSeparator = string.Empty;
            foreach (var imageCodecInfo in imageCodecInfos)
            {
                // Drops the first eight characters of the codec name, swaps the Codec word for the
                // localized files text and trims, to form the entry's description.
                var imageFormat = imageCodecInfo.CodecName.Substring(8)
                                                           .Replace(AddEditContactInformationViewModel.Codec, Properties.Resources.AddEditContactInformationViewModel_Files)
                                                           .Trim();

                // Each segment starts with the separator, giving |description (patterns)|patterns,
                // so the segments can follow the all-pictures entry directly.
                imageFilter.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1} ({2})|{2}", AddEditContactInformationViewModel.ImageFormatSeparator, imageFormat, imageCodecInfo.FilenameExtension));
                // The separator is empty on the first pass and a semicolon afterwards, so patterns
                // A and B combine as A;B with no leading semicolon.
                formatBuilder.Append(pictureFileFormatSeparator);
                formatBuilder.Append(imageCodecInfo.FilenameExtension);
                pictureFileFormatSeparator = AddEditContactInformationViewModel.PictureFileExtensionSeparator;
            }

            var allPictureFiles = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", Properties.Resources.AddEditContactInformationViewModel_AllPictureFiles, AddEditContactInformationViewModel.ImageFormatSeparator, formatBuilder);

            // Put first so the all-pictures entry heads the list; the first encoder segment
            // supplies the separator that follows it.
            imageFilter.Insert(0, allPictureFiles);

            return imageFilter.ToString();
        }        
    }
}
