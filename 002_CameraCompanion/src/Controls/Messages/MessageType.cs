/*
 * Kinds of message; Information is declared first, so it is the default.
 */
namespace CameraCompanion.Controls.Messages
{
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Modest
    }
}
