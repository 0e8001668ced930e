using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class UICategoryButtonSelectSignal : Signal<CocoUICategoryData> { }
	public class SetButtonStateSignal : Signal<bool> { }
	public class RequestAddClothGroupSignal : Signal<string, GameDressGroup> { }
	public class GiftGoldMoveFinishSignal : Signal { }
	public class CanClickButtonSignal : Signal { }
	public class ForbidButtonUITouchSignal : Signal<ButtonLayerType> { }
	public class GameUITouchDownAnimationSignal : Signal<Transform> { }
	public class GameUITouchUpAnimationSignal : Signal<Transform> { }
	public class SendGameSceneIdSignal : Signal<GameSceneId> { }
	public class CreateUICategorySignal : Signal<GameSceneId> { }
	public class UICategoryButtonSelectByNameSignal : Signal<string> { }
	public class ShowOrHideSpaPlateSignal : Signal<bool, AssetCategoryType> { }
	public class ClinicPlayAniSignal : Signal<GameClinicItemId> { }
	public class PlayStandLoopSignal : Signal { }
	public class StopPlayStandLoopSignal : Signal { }
	public class SprayHandTipSignal : Signal<bool> { }
	public class RestaurantPlayAniSignal : Signal<GameRestaurantItemId> { }
	public class DressAniPlaySignal : Signal<string> { }
	public class ChangeColorToNextSignal : Signal { }
	public class SetWaterActiveSignal : Signal<int> { }
	public class TimeOutSignal : Signal { }
	public class StartTimingSignal : Signal { }
	public class PauseTimeSignal : Signal<bool> { }
	public class GenerateTraningStarSignal : Signal<int> { }
	public class GameRoleSignal : Signal<GameCharacterTypes, GameCharacterController, bool> { }
	public class GameDesignCharacterFinishedSignal : Signal { }
	public class GameRoleUiSwitchButtonSignal : Signal<GameHomeCharacterView> { }
	public class GameDesignFaceliftSignal : Signal { }
	public class GameDesignSkinColorByTextureSignal : Signal { }
	public class PhotoInitBgImageByTypeSignal : Signal<PhotoBgType, bool> { }
	public class PhotoStudioBgImageMoveSignal : Signal<Vector2, bool> { }
	public class ShowUISplashScreenSignal : Signal<Color, float> { }
	public class HideUISplashScreenSignal : Signal<float> { }
	public class DragGestureSignal : Signal<DragGesture> { }
	public class TwoFingerDragGestureSignal : Signal<DragGesture> { }
	public class TapGestureSignal : Signal<TapGesture> { }
	public class PinchGestureSignal : Signal<PinchGesture> { }
	public class SwipeGestureSignal : Signal<SwipeGesture> { }
}
