using System;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Progress.Private
{
    /// <summary>
    /// Defines the progress dialog view model interface implemented by modules
    /// </summary>
    internal interface IProgressDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        /// <value>
        /// The progress value from 0 to double.
        /// </value>
        double ProgressValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IProgressDialogViewModel"/> is indeterminate.
        /// </summary>
        /// <value>
        /// <c>true</c> if indeterminate; otherwise, <c>false</c>.
        /// </value>
        bool IsIndeterminate { get; set; }

        /// <summary>
        /// Gets or sets the cancel action.
        /// </summary>
        /// <value>
        /// The cancel action.
        /// </value>
        Action CancelAction { get; set; }
    }
}
