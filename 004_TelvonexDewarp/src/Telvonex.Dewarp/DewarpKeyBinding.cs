/*
 * Extends a WPF key binding with the dewarp action it triggers.
 */
using System.Windows.Input;

namespace Telvonex.Dewarp
{
	public class DewarpKeyBinding : KeyBinding
	{
		public DewarpAction Action { get; set;}
	}
}
