/*
 * Signal carrying one bool, which UIMessageButtonView stores as its message-present flag.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale
{
	public class HaveMessageNowSignal : Signal<bool>
	{
		
	}
}
