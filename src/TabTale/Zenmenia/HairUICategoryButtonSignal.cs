/*
 * Declares StrangeIoC signal types with no members of their own; each fixes the argument types it
 * dispatches, for example a string and an int for RequestPlayAnimSignal and nothing for
 * RequestRefreshButtonRvSignal.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameCommonIdButtonSignal : Signal<GameButtonID> {}

    public class GameCommonNameButtonSignal : Signal<string> {}

    public class HandleCommonNameButtonSignal : Signal<string> { }

    //点击果类按钮
    public class InitUICategoryButtonSignal : Signal<CocoUICategoryData> { }

    //蛋筒的item
    public class InitUICategoryItemButtonSignal : Signal<CocoAssetData> { }

    //人物动画
    public class RequestPlayAnimSignal : Signal<string, int> { }

    //蛋筒上的人物
    public class InitCharacterSignal : Signal<CocoCharacterData> { }

    //下落进入蛋筒
    public class MoveModelByPosSignal : Signal<GameObject, Vector3> { }

    //显示或隐藏按钮提示
    public class ShowOrHideToolTipSignal : Signal<AssetCategoryType, bool> { }

    //刷新按钮行为
    public class RequestRefreshButtonRvSignal : Signal { }
     
    //步骤改变
    public class ProcessDanceStepSignal : Signal<DanceStep> { }
}
