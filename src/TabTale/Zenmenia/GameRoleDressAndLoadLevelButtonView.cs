/*
 * A button that loads targetSceneId through GameLoadLevelSignal, with a scale effect while
 * pressed. The first click loads at once. If gameData.curRole has changed since registration,
 * Update sets _HadClicked: clicks are then ignored and loading waits for
 * GameDesignCharacterFinishedSignal. Once _HadClicked is set, the button no longer scales.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
namespace TabTale.Zenmenia
{
	public class GameRoleDressAndLoadLevelButtonView:GameView,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
	{
				public GameSceneId targetSceneId;
				public bool useScale = true;
				public Vector3 scaleTo = Vector3.one * 1.1f;
				private Vector3 recordScale;

				public bool handleButtonClick = true;
				[Inject]
				public GameLoadLevelSignal loadLevelSignal { get; set; }
				[Inject]
				public SoundManager soundManager { get; set; }

				[Inject]
				public GamePlayerDressController dressController{ get; set;}
				[Inject]
				public GameData gameData{ get; set;}

				private GameCharacterTypes mOriginCharacterTypes;
				private GameCharacterTypes mRoleMegaTypes;
				private bool _HadClicked=false;

				[Inject]
				public GameDesignCharacterFinishedSignal designCharacterFinishedSignal{ get; set;}
		protected override void OnRegister ()
				{
						base.OnRegister ();
						// Captured here so OnPointerUp can restore the scale after OnPointerDown
						// sets it to scaleTo.
						recordScale = transform.localScale;
						mOriginCharacterTypes = gameData.curRole;
						designCharacterFinishedSignal.AddListener (RoleSignalCallBack);
						// Role at registration; any later change to gameData.curRole marks the
						// button as used in Update.
						mRoleMegaTypes = gameData.curRole;
				}
				protected override void OnUnRegister ()
				{
						designCharacterFinishedSignal.RemoveListener (RoleSignalCallBack);
						base.OnUnRegister ();
				}

	private void Update(){
			if (mRoleMegaTypes != gameData.curRole) {
				_HadClicked = true;
			}

	}

				#region IPointerClickHandler implementation
				public void OnPointerClick (PointerEventData eventData)
				{
						if (handleButtonClick) {
								OnButtonClick ();
						}
				}
				#endregion

				public void OnButtonClick ()
				{
		if (_HadClicked) {
			return;
		}
		_HadClicked =  true;
		// Removing the listener keeps the design-finished signal from dispatching a second load.
		designCharacterFinishedSignal.RemoveListener (RoleSignalCallBack);
							soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
							loadLevelSignal.Dispatch (targetSceneId);
				}

				#region IPointerDownHandler implementation
				public void OnPointerDown (PointerEventData eventData)
				{
						if (!useScale) {
								return;
						}
						if (_HadClicked) {
							return;
						}
						transform.localScale = scaleTo;
				}
				#endregion

				#region IPointerUpHandler implementation
				public void OnPointerUp (PointerEventData eventData)
				{
						if (!useScale) {
								return;
						}
						if (_HadClicked) {
							return;
						}
						transform.localScale = recordScale;
				}
				#endregion

				/// <summary>
				/// Loads only once a click or a role change has set _HadClicked; the listener is
				/// removed first, so the load goes out once.
				/// </summary>
				private void RoleSignalCallBack(){
		if (_HadClicked) {
					designCharacterFinishedSignal.RemoveListener (RoleSignalCallBack);
					loadLevelSignal.Dispatch (targetSceneId);
				}
		}
	}
}
