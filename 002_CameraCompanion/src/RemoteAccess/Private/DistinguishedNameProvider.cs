namespace CameraCompanion.RemoteAccess.Private
{
	using Telvonex.Web.Cryptography;

	/// <summary>
	/// A provider of the distinguished name used when certification relationships are made.
	/// </summary>
	internal class DistinguishedNameProvider : IDistinguishedNameProvider
	{
		/// <summary>
		/// An identifier which refers to the subject for a certification request.
		/// </summary>
		/// <returns>Returns a string containing the value of the certification request subject.</returns>
		public string GetDistinguishedName()
		{
			// A fixed subject holding only a common name, so every certification request gets the
			// same subject.
			return "CN=Telvonex";
		}
	}
}
