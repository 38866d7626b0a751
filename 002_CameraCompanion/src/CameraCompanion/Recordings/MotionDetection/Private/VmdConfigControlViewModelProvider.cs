/*
 * Picks the configuration control view model that matches a motion-detection configuration. It
 * checks the configuration's runtime type against the three concrete configuration classes, in
 * order, and passes it to the factory delegate injected for that type. Any other implementation
 * raises an ArgumentException.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System;
    using Telvonex.Core.Contracts;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

    internal class VmdConfigControlViewModelProvider : IVmdConfigControlViewModelProvider
    {
        /// <summary>
        /// Factory used for the Vmd1Configuration case; unlike the other two fields, its name
        /// carries no number.
        /// </summary>
        private readonly Func<Vmd1Configuration, IVmd1ConfigControlViewModel> vmdConfigProvider;
        private readonly Func<Vmd2Configuration, IVmd2ConfigControlViewModel> vmd2ConfigProvider;
        private readonly Func<Vmd3Configuration, IVmd3ConfigControlViewModel> vmd3ConfigProvider;

        public VmdConfigControlViewModelProvider(
            Func<Vmd1Configuration, IVmd1ConfigControlViewModel> vmdConfigProvider,
            Func<Vmd2Configuration, IVmd2ConfigControlViewModel> vmd2ConfigProvider,
            Func<Vmd3Configuration, IVmd3ConfigControlViewModel> vmd3ConfigProvider)
        {
            this.vmdConfigProvider = vmdConfigProvider;
            this.vmd2ConfigProvider = vmd2ConfigProvider;
            this.vmd3ConfigProvider = vmd3ConfigProvider;
        }

        /// <summary>
        /// The type tests run in order and the first match wins, so if one configuration class
        /// derived from another, the earlier branch would take it.
        /// </summary>
        public IVmdConfigControlViewModel Provide(IVmdConfiguration vmdConfiguration)
        {
            Parameter.RequiresNotNull(vmdConfiguration);

            var vmd1Configuration = vmdConfiguration as Vmd1Configuration;
            if (vmd1Configuration != null)
            {
                return this.vmdConfigProvider(vmd1Configuration);
            }

            var vmd2Configuration = vmdConfiguration as Vmd2Configuration;
            if (vmd2Configuration != null)
            {
                return this.vmd2ConfigProvider(vmd2Configuration);
            }

            var vmd3Configuration = vmdConfiguration as Vmd3Configuration;
            if (vmd3Configuration != null)
            {
                return this.vmd3ConfigProvider(vmd3Configuration);
            }

            // Reached for any IVmdConfiguration that is none of the three known classes, such as a
            // new implementation that has no branch here.
            throw new ArgumentException(
                "parameter is not of any known implementation of " + nameof(IVmdConfiguration),
                nameof(vmdConfiguration));
        }
    }
}
