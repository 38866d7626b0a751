/*
 * Pulls the OAuth verifier out of a callback URI's query string and wraps it in a
 * VerificationResult. A missing or empty value gives a result whose IsSuccessful is false.
 */
using Telvonex.Web;

namespace CameraCompanion.SignIn.Private
{
    class VerifierParser : IVerifierParser
    {
        private const string OAuthVerifier = "oauth_verifier";
        private readonly IUrlService urlService;

        public VerifierParser(IUrlService urlService)
        {
            this.urlService = urlService;
        }

        public VerificationResult Parse(System.Uri uri)
        {
            // The whole URI text is handed to the URL service, not just the query part.
            var queryString = urlService.ParseQueryString(uri.ToString());
            return new VerificationResult(queryString[OAuthVerifier]);
        }
    }
}
