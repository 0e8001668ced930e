// Temporary copy of the salon signals GameHomeSceneManager.cs declares, until issue 9 takes that file off the remove list; delete it then.
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using System.Collections;
using HeroSDK;

namespace TabTale.Zenmenia
{
	public class PayItemAnimationSignal : Signal<bool>{}
	public class ChangeHairColorSignal: Signal<AssetColorType> { }
	public class PlayIdleAniSignal : Signal<bool> { }
	public class ChangeNextItemSignal : Signal { }
	public class ChangeHairTypeSignal: Signal<HairType> { }
	public class ChangePreviousItemSignal : Signal { }
}
