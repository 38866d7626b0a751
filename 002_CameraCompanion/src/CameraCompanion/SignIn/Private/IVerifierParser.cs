/*
 * Parses a Uri into a VerificationResult.
 */
namespace CameraCompanion.SignIn.Private
{
    using System;

    internal interface IVerifierParser
    {
        VerificationResult Parse(Uri uri);
    }
}
