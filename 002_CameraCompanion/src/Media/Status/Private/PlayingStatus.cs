namespace CameraCompanion.Media.Status.Private
{
	/// <summary>
	/// A class representing a running recording.
	/// </summary>
	internal class PlayingStatus : CameraStatusBase
	{
	}
}
