/*
 * Collection of dewarp key bindings with no behaviour beyond the base Collection.
 */
using System.Collections.ObjectModel;

namespace Telvonex.Dewarp
{
	public class DewarpKeyBindingCollection : Collection<DewarpKeyBinding>
	{
	}
}
