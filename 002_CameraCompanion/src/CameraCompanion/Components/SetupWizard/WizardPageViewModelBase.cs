namespace CameraCompanion.Components.SetupWizard
{
    using System;
    using Telvonex.UI.Mvvm;
    using global::Common.Help;

    /// <summary>
    /// Defines the <see cref="WizardPageViewModelBase" />.
    /// </summary>
    public abstract class WizardPageViewModelBase : ViewModelBase, IWizardPage
    {
        /// <summary>
        /// Gets a value indicating whether CanNavigateToNext
        /// </summary>
        public virtual bool CanNavigateToNext
        {
            // By default a page always allows moving on.
            get { return true; }
            // The base setter throws, so a page that needs a writable value must override both
            // accessors and not call this one.
            protected set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CanNavigateToPrevious
        /// </summary>
        public virtual bool CanNavigateToPrevious { get; set; }

        /// <summary>
        /// Gets or sets the PageIndex
        /// </summary>
        public int PageIndex { get => Property<int>(() => PageIndex); set => Property(() => PageIndex, value); }

        /// <summary>
        /// Gets a value indicating whether IsSkipped
        /// </summary>
        public virtual bool IsSkipped
        {
            // By default a page is never skipped. As with CanNavigateToNext, an override must
            // supply its own setter, because this one throws.
            get { return false; }
            protected set { throw new NotSupportedException(); }
        }

        public abstract HelpId HelpId { get; }

        /// <summary>
        /// The OnNavigatingToNext
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public virtual bool OnNavigatingToNext()
        {
            return true;
        }

        /// <summary>
        /// The OnNavigatingToPrevious
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public virtual bool OnNavigatingToPrevious()
        {
            return true;
        }

        /// <summary>
        /// The ApplyConfigurationResult
        /// </summary>
        /// <param name="configurationResult">The configurationResult<see cref="ConfigurationResult"/></param>
        public abstract void ApplyConfigurationResult(ConfigurationResult configurationResult);

        /// <summary>
        /// The AppendConfigurationResult
        /// </summary>
        /// <param name="configurationResult">The configurationResult<see cref="ConfigurationResult"/></param>
        public abstract void AppendConfigurationResult(ConfigurationResult configurationResult);
    }
}
