/*
 * Bool signal: the restaurant manager sends false while eating, true after.
 */
using strange.extensions.signal.impl;
using UnityEngine;


namespace TabTale.Zenmenia
{
	public class IsRestaurantCanDragSignal:Signal<bool>
	{
	}
}
