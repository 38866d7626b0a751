namespace CameraCompanion.RemoteAccess.Private
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// An exception that encapsulates the setting up of remote access on a camera.
	/// </summary>
	[Serializable]
	internal class RemoteAccessSetupException : Exception
	{
		/// <summary>
		/// Both arguments are optional, so this can be thrown with neither a message nor an inner
		/// exception.
		/// </summary>
		public RemoteAccessSetupException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Lets the Serializable type be rebuilt when it is deserialized.
		/// </summary>
		protected RemoteAccessSetupException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
