/*
 * Carries the category data for the item grid rebuild.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class CreateUICategoryItemsSignal : Signal<CocoUICategoryData>
	{
	}
}
