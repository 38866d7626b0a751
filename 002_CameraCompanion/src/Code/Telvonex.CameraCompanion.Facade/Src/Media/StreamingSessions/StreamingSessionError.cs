/*
 * The kinds of error a streaming session reports, with NoError meaning none occurred.
 */
namespace CameraCompanion.Media.StreamingSessions
{
	public enum StreamingSessionError
	{
		NoError,
		Unknown,
		NoContact,
		UnauthorizedAccess
	}
}
