/*
 * Reports the WPF rendering tier of the machine, taken from RenderCapability.Tier, or null when
 * that type cannot be loaded.
 */
using System;
using System.Windows.Media;
using Telvonex.Core.Logging;

namespace CameraCompanion.Components.Startup
{
    public class RenderTierHelper : IRenderTierHelper
    {
        public int? GetRenderCapabilityTier()
        {
            try
            {
                // The tier sits in the upper 16 bits, so shifting by 16 turns, for example,
                // 0x00020000 into 2.
                int renderCapabilityTier = RenderCapability.Tier >> 16;
                Log.Debug("RenderCapabilityTier - Tier: {0}", renderCapabilityTier);
                return renderCapabilityTier;
            }
            catch (TypeLoadException e)
            {
                Log.Error("Exception caught in RenderCapabilityTier, returning null: {0}", e);
                return null;
            }
        }
    }
}
