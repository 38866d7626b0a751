/*
 * Wraps a known Resolution as a selectable list item and exposes its display text and native flag
 * for binding; the constructor rejects null and Resolution.UnknownResolution, so every instance
 * holds a concrete resolution.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles
{
	internal class ResolutionViewModel : SelectableItemViewModelBase, IResolutionViewModel
	{
		public ResolutionViewModel(Resolution resolution)
		{
			Parameter.RequiresNotNull(resolution);
			Parameter.Requires(resolution != Resolution.UnknownResolution);
			Resolution = resolution;
		}

        public Resolution Resolution { get; private set; }

        public string ResolutionString
        {
            get { return Resolution.ToDisplayString(); }
        }

        /// <summary>
        /// Nullable, passed straight through from Resolution.IsNative.
        /// </summary>
        public bool? IsNativeResolution
        {
            get { return Resolution.IsNative; }
        }

		#region Overrides of Object

		public override string ToString()
		{
			return Resolution.ToString();
		}

		#endregion
	}
}
