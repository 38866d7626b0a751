/*
 * Wraps the verifier taken from an OAuth callback; a null or empty verifier marks the result as
 * unsuccessful.
 */
namespace CameraCompanion.SignIn.Private
{
    class VerificationResult
    {
        private readonly string verifier;

        public VerificationResult(string verifier)
        {
            this.verifier = verifier;
        }

        public bool IsSuccessful => !string.IsNullOrEmpty(verifier);

        public string Verifier => verifier;
    }
}
