/*
 * Declares one operation that parses a Uri into a VerificationResult.
 */
using System;

namespace CameraCompanion.Components.OAuth.Private
{
    internal interface IVerifierParser
    {
        VerificationResult Parse(Uri uri);
    }
}
