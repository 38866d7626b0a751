/*
 * An internal exception that must be given a message and may carry an inner exception.
 */
using System;

namespace CameraCompanion.Recordings.ActionRules
{
    internal class UpgradeStreamProfilesAndActionRulesException : Exception
    {
        public UpgradeStreamProfilesAndActionRulesException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
