/*
 * Status that carries a text message, set once at construction.
 */
namespace CameraCompanion.Media.Status.Private
{
	internal class TextStatus : CameraStatusBase
	{
		public string Description { get; private set; }

		public TextStatus(string description)
		{
			this.Description = description;
		}
	}
}
