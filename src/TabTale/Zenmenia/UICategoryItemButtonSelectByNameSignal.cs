/*
 * Signal carrying the name of a category item button to select.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class UICategoryItemButtonSelectByNameSignal : Signal<string>
	{
	}
}
