/*
 * A serializable exception for a configuration problem, with an optional message and inner
 * exception.
 */
using System;

namespace CameraCompanion.Recordings.ActionRules
{
    [Serializable]
    public class RepairableConfigurationException : Exception
    {
        public RepairableConfigurationException(string message = null, Exception innerException = null)
            : base(message, innerException) {}
    }
}
