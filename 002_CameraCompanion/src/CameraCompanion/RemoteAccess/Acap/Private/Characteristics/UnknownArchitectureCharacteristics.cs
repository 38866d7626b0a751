/*
 * Describes a device of unrecognised architecture as unable to host the remote access application:
 * support is false, the bundled version is 0.0, and asking for the file name throws.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Characteristics
{
	using System;

	using CameraCompanion.RemoteAccess.Acap;

	internal class UnknownArchitectureCharacteristics : AcapCharacteristics
	{
		public override Version BundledRemoteAccessApplicationVersion => new Version();
		internal override string GetRemoteAccessFileName()
		{
			throw new NotSupportedException("Unknow device, no remote acap exists");
		}
		internal override bool SupportsRemoteAccessAcap => false;
	}
}
