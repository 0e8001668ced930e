/*
 * Carries a coin's value, dispatched by GameRestaurantGoldMoveView when its flight ends.
 */
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class  GoldMoveFinishSignal:Signal<int>{
	}
}
