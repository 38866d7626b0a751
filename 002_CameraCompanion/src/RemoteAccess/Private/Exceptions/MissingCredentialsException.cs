/*
 * Defines a serializable certificate exception for absent credentials, where message and inner
 * exception are both optional and the protected constructor restores instances during
 * deserialization.
 */
namespace CameraCompanion.RemoteAccess.Private
{
	using System;
	using System.Runtime.Serialization;
	using Certificates;

	/// <summary>
	/// An exception that represent absence of credentials.
	/// </summary>
	[Serializable]
	internal class MissingCredentialsException : CertificateException
	{
		public MissingCredentialsException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}

		protected MissingCredentialsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
