/*
 * Carries an item id and an on/off flag; GameRestaurantTipView starts or stops the tip.
 */
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class RestaurantTipSignal:Signal<GameRestaurantItemId,bool>{
	}

}
