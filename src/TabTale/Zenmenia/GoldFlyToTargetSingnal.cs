/*
 * A strange Signal type with no payload.
 */
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class GoldFlyToTargetSingnal:Signal{
	}	
}
