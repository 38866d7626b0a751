namespace CameraCompanion.RemoteAccess.Acap.Private.Characteristics
{
	using System;

	using CameraCompanion.RemoteAccess.Acap;

	/// <summary>
	/// A camera of an architecture that the program bundles a Remote Access ACAP package for
	/// (RemoteAccess_&lt;major&gt;_&lt;minor&gt;_&lt;architecture&gt;.eap, embedded in the program).
	/// </summary>
	internal class BundledAcapCharacteristics : AcapCharacteristics
	{
		/// <summary>The version of the Remote Access ACAP packages embedded in the program.</summary>
		internal static readonly Version BundledVersion = new Version(1, 3);

		private readonly string architecture;

		public BundledAcapCharacteristics(string architecture, double embeddedDevelopmentVersion)
			: base(embeddedDevelopmentVersion)
		{
			this.architecture = architecture;
		}

		public override Version BundledRemoteAccessApplicationVersion => BundledVersion;

		internal override string GetRemoteAccessFileName()
		{
			return string.Format("RemoteAccess_{0}_{1}_{2}.eap", BundledVersion.Major, BundledVersion.Minor, architecture);
		}

		internal override bool SupportsRemoteAccessAcap => true;
	}
}
