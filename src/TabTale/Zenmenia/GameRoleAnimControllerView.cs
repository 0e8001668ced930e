/*
 * Animates one selectable character. Until a role button is pressed it plays random idle
 * variations. When gameData.curRole changes to this view's type, it plays a click animation and
 * shows a selection effect, then saves the character's record and dispatches GameRoleSignal. On
 * the same change, views of other types hide their effect. Start records the role current at that
 * moment, so only later changes trigger this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using TabTale;

namespace TabTale.Zenmenia
{
	public class GameRoleAnimControllerView:GameView
	{
		private GameCharacterController gameCharacterController;
		private Animator characterAnimator;
		public GameCharacterTypes gameCharacterTypes;
		public GameObject roleSelectEffect;
		private GameCharacterTypes lastGameCharacterTypes;
		private bool mHadSelectRole = false;
		[Inject]
		public GameData gameData{ get; set;}
		[Inject]
		public GameRoleUiSwitchButtonSignal buttonSignal{ get; set;}
		[Inject]
		public GameRoleSignal roleSignal{ get; set;}

		[Inject]
		public GamePlayerDressController dressController{ get; set;}

		[Inject]
		public GameRecordStateModel recordStateModel{ get; set;}

		protected override void OnRegister ()
		{
			base.OnRegister ();
			buttonSignal.AddListener (OnButtonClicked);
			gameCharacterController = transform.GetComponent<GameCharacterController> ();
			characterAnimator = transform.GetComponent<Animator> ();
		}
		protected override void OnUnRegister ()
		{
			buttonSignal.RemoveListener (OnButtonClicked);
			base.OnUnRegister ();
		}
		/// <summary>
		/// Starting at 5 makes the first roll happen on the first frame.
		/// </summary>
		private float mTimer =5;
		protected override void Start ()
		{
			base.Start ();
			lastGameCharacterTypes = gameData.curRole;
			if (gameCharacterTypes == gameData.curRole) {
				Add3DSelectEffect();
			}
		}

		private void Update(){

			if (!mHadSelectRole) {
				mTimer+=Time.deltaTime;
			} else {
				// After a role button is pressed mTimer stops growing and the animator is held
				// toward idle every frame.
				characterAnimator.SetBool("toIdle", true);
				characterAnimator.SetBool("IdleToBlend", false);
			}

			if (mTimer>5) {
				// Roughly a 40% chance per roll. A hit sets Blend to 0–3 (the int Range excludes
				// 4) and puts the next roll about 10 seconds off; a miss retries after about 2.
				if (UnityEngine.Random.Range(0f,1f)>0.6f) {
					mTimer-=10;
					characterAnimator.SetFloat("Blend",UnityEngine.Random.Range(0,4));
					characterAnimator.SetBool("IdleToBlend",true);
				} else {
					mTimer-=2;
				}
			}

			if (lastGameCharacterTypes != gameData.curRole) {
				lastGameCharacterTypes = gameData.curRole;
				if (lastGameCharacterTypes == gameCharacterTypes) {
					StartCoroutine (LoadLevelMap ());
				}else {
					Delete3DSelectEffect();
				}
			}

			AnimatorStateInfo info =characterAnimator.GetCurrentAnimatorStateInfo(0);
			// Clearing these flags once the tagged state is entered keeps each variation and the
			// click from replaying.
			if (info.IsTag("blend")) {
				characterAnimator.SetBool("IdleToBlend",false);
			}

			if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsTag("click"))
			{
				characterAnimator.SetBool("Click",false);
			}
		}

		private void OnButtonClicked (GameHomeCharacterView pView)
		{
				mHadSelectRole = true;
		}
		private IEnumerator LoadLevelMap(){
			characterAnimator.SetBool("Click", true);
			yield return new WaitForEndOfFrame ();

			Add3DSelectEffect();
			AnimationClip nowplay =  characterAnimator.GetCurrentAnimatorClipInfo (0) [0].clip;
			// Waits out the clip playing after the click request, so the record is saved only when
			// it ends.
			yield return new WaitForSeconds (nowplay.length);
			CocoCharacterRecordData data = new CocoCharacterRecordData ();
			data.SetCharacterType (gameData.curRole.ToString());
			// The Select copies the dress infos into a new list for the record.
			data.SetClothContentString (gameData.GameDesignDressInfos(gameData.curRole).Select((item)=>{return item;}).ToList());
			data.SetFaceDataString (gameData.GetDesignFaceDataString());
			data.SetCharacterName (gameData.curCharacterName);
			recordStateModel.SetCharacterRecord (data);
			roleSignal.Dispatch(gameData.curRole,dressController.mCurCharacterController,true);
		}

		private void Add3DSelectEffect(){
			GameObject effect = GameObject.Instantiate(roleSelectEffect);
			effect.name = "CharacterEffect";
			effect.transform.SetParent(characterAnimator.transform.parent);
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			effect.transform.localEulerAngles = Vector3.zero;
		}

		/// <summary>
		/// Finds the effect by the name Add3DSelectEffect gives it and only deactivates it, not
		/// destroys it.
		/// </summary>
		private void Delete3DSelectEffect(){
			Transform effect = characterAnimator.transform.parent.FindChild ("CharacterEffect");
			if (effect != null) {
				effect.gameObject.SetActive (false);
			}
		}
	}
}
