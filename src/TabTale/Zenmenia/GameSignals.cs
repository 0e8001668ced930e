using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class UICategoryButtonSelectSignal : Signal<CocoUICategoryData> { }
	public class SetButtonStateSignal : Signal<bool> { }
	public class RequestAddClothGroupSignal : Signal<string, GameDressGroup> { }
	public class ChangeColorSignal : Signal<Color> { }
	public class GiftGoldMoveFinishSignal : Signal { }
}
