/*
 * Sets up a role-picking scene around the dress controller's characters. OnRegister starts room
 * music, hooks the drag and tap gestures, and makes the main character visible with its
 * GameAnimtorController turned off. Start builds four role characters in a row facing the camera,
 * then restores the main character as current and dispatches the delay-load signal with false.
 * Dragging turns whatever collider was hit and tweens it back on release. Tapping a role stores it
 * as the current role and passes the matching home view to the button signal, only once.
 * OnUnRegister removes the four roles and puts back the root's earlier active state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GameRoleSceneManager : GameView
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public GameObject 					roleSelectedEffect;
		public Camera 						mainCamera;

		private Vector3 						mOriginCharacterEulerAngles 	= new Vector3 (0, 180, 0);
		private Transform 						mCharacterTrans 			= null;
		/// <summary>
		/// Active state of the character root before this view forced it on; OnUnRegister restores
		/// it.
		/// </summary>
		private bool							isCharacterRootEnable;
		private GameCharacterController 		mMainCharacterController	= null;
		private GameHomeCharacterView[] 		tGameHomeCharacterView;
		private Transform tTransform;
		/// <summary>
		/// Vector3.one marks "no saved rotation"; a drag that hit nothing leaves it unchanged, so
		/// the release tween is skipped.
		/// </summary>
		private Vector3 mOriginEuler = Vector3.one;

		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public GamePlayerDressController dressController { get; set; }
		[Inject]
		public DragGestureSignal dragGestureSignal { get; set; }
		[Inject]
		public TapGestureSignal tapGestureSignal { get; set; }
		[Inject]
		public GameRoleSignal gameRoleSignal { get; set; }
		[Inject]
		public ItemConfigModel  itemConfigModel { get; set; }
		[Inject]
		public RequestClothAssetBundleSignal requestAssetBundleSignal { get; set; }
		[Inject]
		public GameDelayLoadLevelSignal gameDelayLoadLevelSignal { get; set; }
		[Inject]
		public GameRoleUiSwitchButtonSignal buttonSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginManager { get; set; }
		[Inject]
		public GameMainController gameMainController { get; set; }

		protected override void OnRegister ()
		{
			base.OnRegister ();
			this.soundManager.StopSoundLayer (SoundLayer.Music);
			this.soundManager.PlaySound (CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
			this.dragGestureSignal.AddListener (this.ProcessDragGesture);
			this.tapGestureSignal.AddListener (this.ProcessTapGesture);
			this.gameDelayLoadLevelSignal.Dispatch (true);
			if (null == this.dressController.mCharacterRootTrans) {
				this.dressController.CreateMainCharacter (true);
				this.isCharacterRootEnable = false;
			}
			// Read before the SetActive below so that the state the scene found can be put back
			// later.
			this.isCharacterRootEnable = this.dressController.mCharacterRootTrans.gameObject.activeSelf;
			this.dressController.mCharacterRootTrans.gameObject.SetActive (true);
			this.dressController.mCharacterTrans.gameObject.SetActive (true);
			// Kept because the dress controller's current controller can change while roles are
			// made; CreateCharacter writes this one back at the end.
			this.mCharacterTrans = this.dressController.mCurCharacterTrans;
			this.mMainCharacterController = this.dressController.mCurCharacterController;
			this.mMainCharacterController.GetComponent<GameAnimtorController> ().enabled = false;
		}

		IEnumerator waitSceneUnlock(){

			while (this.gameMainController.getCurSceneLock)
				yield return new WaitForEndOfFrame ();

			this.pluginManager.ChangeCurSceneDurationFlurry ();

		}

		protected override void OnUnRegister ()
		{
			// Uses the same names CreateRole passed to CreateNewCharaterTrans, so every role built
			// here is removed.
			for (int i = 0; i < this.roleName.Length; i++) {
				this.dressController.RemoveCharacterController (this.roleName [i]);
			}
			this.dragGestureSignal.RemoveListener (this.ProcessDragGesture);
			this.tapGestureSignal.RemoveListener (this.ProcessTapGesture);
			this.dressController.mCharacterRootTrans.gameObject.SetActive (this.isCharacterRootEnable);
			this.mMainCharacterController.GetComponent<GameAnimtorController> ().enabled = true;
			base.OnUnRegister ();
		}

		protected override void Start ()
		{
			base.Start ();
			base.StartCoroutine (this.CreateCharacter ());
			// These views are matched by characterType in ProcessTapGesture to find what the
			// button signal gets.
			this.tGameHomeCharacterView=GameObject.FindWithTag("sceneuiroot").GetComponentsInChildren<GameHomeCharacterView>();
		}

		private void ProcessDragGesture (DragGesture pDragGesture)
		{
			switch(pDragGesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				Vector3 startPoint = this.mainCamera.ScreenToWorldPoint(Input.mousePosition);
				// Vector3.back * -100 is (0, 0, 100), so the line runs 100 units along +z from the
				// pointer's world point.
				Vector3 endPoint = startPoint + Vector3.back * -100;
				RaycastHit hitInfo;
				if(Physics.Linecast(startPoint,endPoint , out hitInfo))
				{
					tTransform = hitInfo.collider.transform;
					mOriginEuler = tTransform.localEulerAngles;
				}
				break;
			case ContinuousGesturePhase.Updated:
				if(null != tTransform)
				{
					// A drag of 10 pixels to the right turns the hit object by -5 degrees about
					// its y axis.
					tTransform.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
				}
				break;
			case ContinuousGesturePhase.Ended:
				if(null != tTransform && mOriginEuler!=Vector3.one)
				{
					// Tweens back over 0.2 seconds to the angles saved when the drag started, then
					// clears both fields for the next drag.
					LeanTween.rotateLocal(tTransform.gameObject, mOriginEuler, 0.2f);
					tTransform = null;
					mOriginEuler = Vector3.one;
				}
				break;
			}
		}

		/// <summary>
		/// Once true, every later tap is ignored for the life of this view.
		/// </summary>
		private bool mHadSelectRole = false;
		private void ProcessTapGesture (TapGesture pTapGesture)
		{
			if (mHadSelectRole) {
				return;
			}
			Ray tRay = this.mainCamera.ScreenPointToRay (pTapGesture.Position);
			RaycastHit hit;
			if (Physics.Raycast (tRay, out hit)) {
				Transform clickTrans = hit.collider.transform;
				// A collider without GameRoleAnimControllerView, such as a role still dressing,
				// is not a choice.
				GameRoleAnimControllerView roleView = clickTrans.gameObject.GetComponent<GameRoleAnimControllerView> ();
				if (null == roleView)
					return;
				GameCharacterTypes roleType = roleView.gameCharacterTypes;
				// Tapping the role that is already current does nothing. If no home view matches,
				// curRole still changes but this flag stays false, so taps still count.
				if (roleType != this.gameData.curRole) {
					this.gameData.curRole = roleType;
					for(int i=0;i<tGameHomeCharacterView.Length;i++)
					{
						if(tGameHomeCharacterView[i].characterType==gameData.curRole)
						{
							mHadSelectRole = true;
							buttonSignal.Dispatch(tGameHomeCharacterView[i]);
							break;
						}
					}
				}
			}
		}

		private IEnumerator CreateCharacter ()
		{
			// Roles are built only after the main character's clothes finish loading.
			while (false == this.dressController.mCurCharacterController.IsAllClothReady)
				yield return new WaitForEndOfFrame ();

			// Each CreateRole calls back once at its end; the loop below waits until all four have
			// done so, in any order.
			int mCreateRoleNumber = 0;
			StartCoroutine (this.CreateRole (0, delegate() {
				mCreateRoleNumber++;
			}));
			StartCoroutine (this.CreateRole (1, delegate() {
				mCreateRoleNumber++;
			}));
			StartCoroutine (this.CreateRole (2, delegate() {
				mCreateRoleNumber++;
			}));
			StartCoroutine (this.CreateRole (3, delegate() {
				mCreateRoleNumber++;
			}));

			while (mCreateRoleNumber < 4) {
				yield return new WaitForEndOfFrame ();
			}
			// Puts the main character back as current, then dispatches the delay-load signal with
			// false.
			this.dressController.mCurCharacterController = mMainCharacterController;
			this.gameDelayLoadLevelSignal.Dispatch (false);
		}

		string[] roleName=new string[]{"Ada","Bella","Kelly","Regina"};
		GameCharacterTypes[] roleType=new GameCharacterTypes[]{GameCharacterTypes.Ada,GameCharacterTypes.Bella,GameCharacterTypes.Kelly,GameCharacterTypes.Regina};
		/// <summary>
		/// X positions of the four roles; CreateRole sets y to -2 and z to 8 and scales each by 70.
		/// </summary>
		float[] rolePosX=new float[]{996.5f,998.8f,1001.2f,1003.8f};
		private IEnumerator CreateRole(int pIndex,Action pOnCreated)
		{
			string roleName = this.roleName[pIndex];

			GameCharacterTypes roleType = this.roleType[pIndex];

			float roleX=rolePosX[pIndex];

			GameCharacterController characterController = this.dressController.CreateNewCharaterTrans (roleName, DressPersonType.coco, 0);
			characterController.transform.parent.localPosition = new Vector3(roleX, -2, 8);
			characterController.transform.parent.localScale = Vector3.one * 70;
			// LookAt aims the parent at the camera; the next lines keep its yaw and roll but set
			// its pitch to 8 degrees.
			characterController.transform.parent.transform.LookAt(this.mainCamera.transform);
			Vector3 tEulerAngles= characterController.transform.parent.transform.localEulerAngles;
			characterController.transform.parent.transform.localEulerAngles=new Vector3(8,tEulerAngles.y,tEulerAngles.z);
			this.gameRoleSignal.Dispatch (roleType, characterController, false);
			while (false == characterController.IsAllClothReady) {
				yield return new WaitForEndOfFrame ();
			}
			// With clothes ready, the role gets this view's animator and its own animator
			// controller is disabled.
			characterController.GetComponent<Animator> ().runtimeAnimatorController = this.runtimeAnimatorController;
			characterController.gameObject.GetComponent<GameAnimtorController> ().enabled = false;
			// This component is what ProcessTapGesture looks for; without it a tap on the role is
			// not a choice.
			GameRoleAnimControllerView mRoleAnimController = characterController.gameObject.AddComponent<GameRoleAnimControllerView> ();
			mRoleAnimController.gameCharacterTypes = roleType;
			mRoleAnimController.roleSelectEffect = this.roleSelectedEffect;
			if(null!=pOnCreated)
				pOnCreated ();
		}
	}
}
