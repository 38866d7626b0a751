using System;
using System.Windows.Media;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;

namespace CameraCompanion.Components.Startup
{
    /// <summary>
    /// Decides whether or not Camera Companion should be able run using hardware rendering or not
    /// </summary>
    [SingleInstance]
    public class RenderCapabilityService : IRenderCapabilityService
    {
        /// <summary>
        /// Dewarp needs pixel shader 3.0 and render tier 2 or higher.
        /// </summary>
        private const int ShaderMajorVersionSupportRequirement = 3;
        private const int ShaderMinorVersionSupportRequirement = 0;
        private const int RenderTierSupportRequirement = 2;

        private readonly IRenderTierHelper renderTierHelper;

        /// <summary>
        /// These are evaluated and logged on first read. They are replaced, not reset, when the
        /// tier changes.
        /// </summary>
        private Lazy<bool> isWPFDewarpSupported;
        private Lazy<bool> isHardwareRenderingSupported;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderCapabilityService"/> class.
        /// </summary>
        public RenderCapabilityService(IRenderTierHelper renderTierHelper)
        {
            this.renderTierHelper = renderTierHelper;
            this.isHardwareRenderingSupported = new Lazy<bool>(IsRenderTierRequirementMet);
            this.isWPFDewarpSupported = new Lazy<bool>(this.WPFDewarpSupported);
            // This static event keeps a reference to this instance for the life of the process.
            RenderCapability.TierChanged += this.RenderCapabilityTierChanged;
        }

        /// <summary>
        /// Gets a value indicating whether hardware rendering is supported.
        /// </summary>
        public bool IsHardwareRenderingSupported
        {
            get { return this.isHardwareRenderingSupported.Value; }
        }

        /// <summary>
        /// Gets a value indicating whether WPF dewarp is supported.
        /// </summary>
        public bool IsWPFDewarpSupported
        {
            get { return this.isWPFDewarpSupported.Value; }
        }

        /// <summary>
        /// Determines whether [is render tier requirement met].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is render tier requirement met]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRenderTierRequirementMet()
        {
            var renderingTier = this.renderTierHelper.GetRenderCapabilityTier();
            // A missing tier counts as not met. For example, tier 1 gives false and tier 2 gives
            // true.
            var isRenderTierRequirementMet = renderingTier.HasValue && renderingTier.GetValueOrDefault() >= RenderTierSupportRequirement;
            Log.Info("Render tier requirement met: {0}, rendering tier = {1}", isRenderTierRequirementMet, renderingTier);

            return isRenderTierRequirementMet;
        }

        /// <summary>
        /// Determines whether Pixel shaders are supported.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if Pixel shaders are supported; otherwise, <c>false</c>.
        /// </returns>
        private bool WPFDewarpSupported()
        {
            var pixelShaderSupported = RenderCapability.IsPixelShaderVersionSupported(ShaderMajorVersionSupportRequirement, ShaderMinorVersionSupportRequirement);
            Log.Info("Pixel shader {0}.{1} supported = {2}", ShaderMajorVersionSupportRequirement, ShaderMinorVersionSupportRequirement, pixelShaderSupported);
            
            // Dewarp also needs hardware rendering. The shader check still runs first, so its
            // result is always logged.
            if (this.IsHardwareRenderingSupported)
            {
                return pixelShaderSupported;
            }

            return false;
        }

        /// <summary>
        /// Render the capability tier changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void RenderCapabilityTierChanged(object sender, EventArgs e)
        {
            Log.Info("Render capability tier changed");
            // New Lazy instances drop the cached results, so the next read re-evaluates. Dewarp is
            // replaced too because it depends on the hardware result.
            this.isHardwareRenderingSupported = new Lazy<bool>(this.IsRenderTierRequirementMet);
            this.isWPFDewarpSupported = new Lazy<bool>(this.WPFDewarpSupported);
        }
    }
}
