namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Drawing;

    using Telvonex.Core.Contracts;


    /// <summary>
    ///     The VMD 2 configuration.
    /// </summary>
    internal class Vmd2Configuration : IVmdConfiguration
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2Configuration" /> class.
        /// </summary>
        /// <param name="includeArea">The include area.</param>
        /// <param name="excludeArea">The exclude area.</param>
        public Vmd2Configuration(IEnumerable<PointF> includeArea, IEnumerable<PointF> excludeArea)
        {
            // Both areas must be non-null, but an empty sequence is allowed and means that area is
            // not written to the camera. The sequences are stored as given, so a lazy one is
            // re-evaluated on each read.
            Parameter.RequiresNotNull(includeArea, nameof(includeArea));
            Parameter.RequiresNotNull(excludeArea, nameof(excludeArea));
            this.IncludeArea = includeArea;
            this.ExcludeArea = excludeArea;
        }

        /// <inheritdoc />
        public IEnumerable<PointF> IncludeArea { get; private set; }

        /// <inheritdoc />
        public IEnumerable<PointF> ExcludeArea { get; private set; }
    }
}
