namespace CameraCompanion.Media.Status.Private
{
	/// <summary>
	/// A class representing a completed playing.
	/// </summary>
	internal class StoppedStatus : CameraStatusBase
	{
	}
}
