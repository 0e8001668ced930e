/*
 * Close carries the chosen close status; destroy carries the target scene and message type.
 */
using TabTale.Zenmenia;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GamePhoneMessageCloseSignal : strange.extensions.signal.impl.Signal<PhoneMessageCloseStatus>
	{

	}

	public class GamePhoneMessageDestorySignal : strange.extensions.signal.impl.Signal<GameSceneId, PhoneMsgType>
	{

	}
}
