namespace CameraCompanion.RemoteAccess.Certificates
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// An exception that represents a failure to get or save the certificates of remote access.
	/// </summary>
	[Serializable]
	public class CertificateException : Exception
	{
		public CertificateException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}

		protected CertificateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
