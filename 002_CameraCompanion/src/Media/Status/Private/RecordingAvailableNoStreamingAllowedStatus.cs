namespace CameraCompanion.Media.Status.Private
{
	/// <summary>
	/// A class representing there is a recording available without recorded stream.
	/// </summary>
	internal class RecordingAvailableNoStreamingAllowedStatus : CameraStatusBase
	{
	}
}
