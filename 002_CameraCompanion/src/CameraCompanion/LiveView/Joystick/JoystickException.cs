/*
 * Exception for joystick failures, with an optional message and inner exception, plus the
 * serialization constructor that a [Serializable] exception needs to be rebuilt from
 * SerializationInfo.
 */
namespace CameraCompanion.LiveView.Joystick
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class JoystickException : Exception
    {
        public JoystickException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected JoystickException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }     
    }
}
