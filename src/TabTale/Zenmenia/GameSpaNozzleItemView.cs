/*
 * Drives the spa nozzle tool for the Cleanser and Mask steps. ShowOrHidePlateEvent parks or shows
 * it and, for those steps, resets the six UV check points kept in GameData. MovePosEvent gets
 * screen drag positions. On the first one it starts the spray, adds a water material to the face
 * and switches the makeup kit to erase mode. Each move raycasts a point offset from the finger
 * onto the face mesh, paints there, fades the water in and removes check points that are hit. A
 * negative z marks release. A finished category then triggers the win animation and selects the
 * next category.
 */
using System.Collections.Generic;
using UnityEngine;
namespace TabTale.Zenmenia
{
	public class GameSpaNozzleItemView : GameView
	{
		/// <summary>
		/// Local position used while a nozzle category is active; hidePos parks the tool far away
		/// from it.
		/// </summary>
		private	Vector3 showPos = new Vector3 (0.111f, 0.994f, -0.1141f);
		private	Vector3 hidePos = new Vector3 (10f, 10f, 10f);

		private	Camera mainCamera;

		public	ParticleSystem waterParticle;

		private	AssetCategoryType curCategoryType;

		public	Transform rayPos;
		public	Vector3 shootPos;

		/// <summary>
		/// Depth passed to ScreenToWorldPoint, so the nozzle stays this far in front of the camera.
		/// </summary>
		public	float offSet = 0.011f;

		public	Texture2D brushMask;
		public	Texture2D eraseMask;
		public	Texture2D cleanserEraseCanvasMask;
		public	Texture2D maskEraseCanvasMask;

		private	Material paintWaterMat;
		private	Material waterMat;
		/// <summary>
		/// Screen point of the last paint; reset at the start of each spray so the first move
		/// always paints.
		/// </summary>
		private	Vector3 lastPoint = Vector3.zero;
		/// <summary>
		/// Makes the category-over dispatch fire once; cleared when the check points are rebuilt.
		/// </summary>
		private	bool isCategoryFinished;
		/// <summary>
		/// Ensures the water material is appended to the face renderer only once.
		/// </summary>
		private	bool initWaterMat;
		private	float durationTime;

		[Inject]
		public MoveModelByPosSignal moveModelSignal { get; set; }
		[Inject]
		public ShowOrHideSpaPlateSignal showOrHidePlateSignal { get; set; }
		[Inject]
		public GameMakeupController makeupController { get; set; }
		[Inject]
		public GamePlayerDressController dressController { get; set; }
		[Inject]
		public RequestPlayAnimSignal requestAnimSignal { get; set; }
		[Inject]
		public SpaNozzleStatusSignal nozzleStatusSignal { get; set; }
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal { get; set; }
		[Inject]
		public SpaCategoryOverSignal spaCategoryOverSignal { get; set; }
		[Inject]
		public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		private	void Update()
		{
			// Shows the spray ray in the Scene view for debugging only.
			Debug.DrawRay (shootPos, Camera.main.ScreenPointToRay (shootPos).direction, Color.green, 0.2f);
		}

		protected override	void OnRegister ()
		{
			base.OnRegister ();

			base.transform.localPosition = hidePos;
			showOrHidePlateSignal.AddListener (ShowOrHidePlateEvent);
			moveModelSignal.AddListener (MovePosEvent);

			mainCamera = Camera.main;

			if (waterParticle == null) {
				waterParticle = GetComponentInChildren<ParticleSystem> ();
			}

			// The spray waits for the first drag move instead of starting with the object.
			waterParticle.playOnAwake = false;
			waterParticle.Stop ();

			//paint
			InitPaintData ();
		}

		protected override	void OnUnRegister ()
		{
			moveModelSignal.RemoveListener (MovePosEvent);
			showOrHidePlateSignal.RemoveListener (ShowOrHidePlateEvent);

			CleanPaintData ();
			brushMask = null;
			eraseMask = null;
			cleanserEraseCanvasMask = null;
			maskEraseCanvasMask = null;
			paintWaterMat = null;
			waterMat = null;

			base.OnUnRegister ();
		}

		private	void InitPaintData ()
		{
			if (makeupController.MakeupTargetTrans == null) {
				return;
			}

			if (initWaterMat) {
				return;
			}
			initWaterMat = true;
			// Bella uses water_002; every other role uses water_001.
			string prefabName = gameData.curRole != GameCharacterTypes.Bella 
				? "Spa/spa_water_001"
				: "Spa/spa_water_002";

			paintWaterMat = Resources.Load (prefabName, typeof(Material)) as Material;
			// A clone is tinted, so the loaded asset's color is left unchanged.
			waterMat = GameObject.Instantiate (paintWaterMat);
			Material[] mats = makeupController.MakeupTargetTrans.GetComponent<Renderer> ().materials;
			// Renderer.materials must be assigned as a whole array, so a copy one element longer
			// is built with the water material last.
			Material[] newMats = new Material[mats.Length + 1];
			for (int i = 0; i < mats.Length; i++) {
				newMats [i] = mats [i];
			}
			newMats [mats.Length] = waterMat;

			makeupController.MakeupTargetTrans.GetComponent<Renderer> ().materials = newMats;

			Color col = waterMat.color;
			col.a = 0;
			// Alpha starts at zero, so the water layer stays invisible until painting begins.
			waterMat.color = col;
		}

		private	void AddWaterColorAlpha (bool pAdd = true)
		{
			if (waterMat == null) {
				return;
			}

			Color col = waterMat.color;
			// Example: at 60 fps each painted move adds about 0.0083, so reaching full opacity
			// takes about 120 painted moves.
			col.a += Time.deltaTime * 0.5f;
			col.a = Mathf.Clamp (col.a, 0, 1);
		
			// With false the alpha is reset to zero rather than raised.
			if (!pAdd) {
				col.a = 0;
			}
			waterMat.color = col;
		}

		private	void InitEraseData ()
		{
			makeupController.MakeupKit.IsEraseMode = true;

			// Other categories keep the kit's previous step, layer, mask and pattern and only get
			// the brush below.
			switch (curCategoryType) {
			case AssetCategoryType.Spa_Cleanser:
				makeupController.MakeupKit.CurrentStepType=MakeupStepType.FacePainting;
				makeupController.MakeupKit.SetCurrentCanvasLayer (7);
				makeupController.MakeupKit.CurrentPaintMask = new CocoMakeupMask (cleanserEraseCanvasMask);
				makeupController.MakeupKit.CurrentPattern = new CocoMakeupPattern (cleanserEraseCanvasMask, CocoMakeupPattern.FillMode.CanvasArea);
				break;
			case AssetCategoryType.Spa_Mask:
				makeupController.MakeupKit.CurrentStepType=MakeupStepType.EyeShadow;
				makeupController.MakeupKit.SetCurrentCanvasLayer (3);
				makeupController.MakeupKit.CurrentPaintMask = new CocoMakeupMask (maskEraseCanvasMask);
				makeupController.MakeupKit.CurrentPattern = new CocoMakeupPattern (maskEraseCanvasMask, CocoMakeupPattern.FillMode.CanvasArea);
				break;
			}

			makeupController.MakeupKit.CurrentBrush = new CocoMakeupBrush (eraseMask);
			makeupController.MakeupKit.CurrentBrush.Size = 150;
		}

		private	void CleanPaintData ()
		{
			makeupController.ResetAll ();
			makeupController.ClearMakeupDataAssets ();
		}

		private	void InitPaintOverPosData ()
		{
			isCategoryFinished = false;
			// Both lists get the same six UV points. Hits remove entries from listSpaNozzlePos;
			// this class checks listSpaPaintPos only for emptiness.
			gameData.listSpaPaintPos = new List<Vector2> ();
			gameData.listSpaPaintPos.Add (new Vector2(0.4492f,0.584f));
			gameData.listSpaPaintPos.Add (new Vector2(0.7402f,0.584f));
			gameData.listSpaPaintPos.Add (new Vector2(0.5566f,0.4375f));
			gameData.listSpaPaintPos.Add (new Vector2(0.3809f,0.3047f));
			gameData.listSpaPaintPos.Add (new Vector2(0.7363f,0.3145f));
			gameData.listSpaPaintPos.Add (new Vector2(0.5488f,0.1836f));

			gameData.listSpaNozzlePos = new List<Vector2> ();
			gameData.listSpaNozzlePos.Add (new Vector2(0.4492f,0.584f));
			gameData.listSpaNozzlePos.Add (new Vector2(0.7402f,0.584f));
			gameData.listSpaNozzlePos.Add (new Vector2(0.5566f,0.4375f));
			gameData.listSpaNozzlePos.Add (new Vector2(0.3809f,0.3047f));
			gameData.listSpaNozzlePos.Add (new Vector2(0.7363f,0.3145f));
			gameData.listSpaNozzlePos.Add (new Vector2(0.5488f,0.1836f));
		}

		private	void MovePosEvent (GameObject pObj, Vector3 pScreenPos)
		{
			if (pObj != gameObject) {
				return;
			}

			// A negative z is the release marker: park, stop the spray and sound, play HIT, then
			// check for completion.
			if (pScreenPos.z < 0) {
				base.transform.localPosition = showPos;
				waterParticle.Stop ();
				PlaySoundEffect (false);
				nozzleStatusSignal.Dispatch (false);
				requestAnimSignal.Dispatch (dressController.mCurCharacterController.selfCharacterName, (int)hero.animationId.HIT);
				ProcessCategoryOver ();
				return;
			}

			// Setup runs only when a spray begins, not on every move.
			if (!waterParticle.isPlaying) {
				dressController.mCurCharacterController.MakeCharacterFaceToCamera ();
				waterParticle.Play ();
				PlaySoundEffect (true);
				nozzleStatusSignal.Dispatch (true);
				requestAnimSignal.Dispatch (dressController.mCurCharacterController.selfCharacterName, (int)hero.animationId.DANCE_WHILE_SITTING);
				InitPaintData ();
				InitEraseData ();
				lastPoint = Vector3.zero;
			}

			// The paint point is 50 px above and 120 px left of the finger. Example: (500, 300)
			// becomes (380, 350). The nozzle itself follows the finger.
			Vector3 propScreenPos = pScreenPos + Vector3.up * 50f + Vector3.left * 120f;
			shootPos = propScreenPos;

			ProcessMakeupUpdate (propScreenPos);

			pScreenPos.z = offSet;
			base.transform.position = mainCamera.ScreenToWorldPoint (pScreenPos);
		}

		private	void ProcessMakeupUpdate (Vector3 pPropPoint)
		{
			if (durationTime > Time.time) {
				return;
			}
			// Moves under 2 px (squared distance below 4) are ignored, to limit painting and alpha
			// gain to real movement.
			if (Vector3.SqrMagnitude (pPropPoint - lastPoint) < 4) {
				return;
			}
			lastPoint = pPropPoint;

			Ray ray = Camera.main.ScreenPointToRay (pPropPoint);
	
			MeshCollider bodyCollider = makeupController.MakeupTargetTrans.GetComponent<MeshCollider>();

			RaycastHit hit;

			// Only the face MeshCollider is tested, with a range of 5 units. A miss ends the
			// current stroke.
			if (bodyCollider.Raycast (ray, out hit, 5)) {
				makeupController.MakeupKit.Paint (hit.textureCoord);
				AddWaterColorAlpha ();
				CheckHitOverPos (hit.textureCoord);
			}

		
			else {
				makeupController.MakeupKit.PaintEnd ();
			}
		}

		private	void CheckHitOverPos (Vector2 pTargetPos)
		{
			// Missing check points are loaded first; this call then counts nothing.
			if (gameData.listSpaPaintPos.Count == 0) {
				InitPaintOverPosData ();
				return;
			}

			if (gameData.listSpaNozzlePos.Count == 0) {
				// Once all check points are hit, the category-over signal fires once, and the kit
				// is reset to erase mode with its step type cleared.
				if (!isCategoryFinished) {
					isCategoryFinished = true;
					spaCategoryOverSignal.Dispatch (curCategoryType);
					InitEraseData ();

					makeupController.ResetCurrentStepType ();
				}
				return;
			}

			for (int i = 0; i < gameData.listSpaNozzlePos.Count; i++) {
				Vector2 tmpPos = gameData.listSpaNozzlePos [i];
				// A hit counts within 0.09 UV units (0.0081 squared). Example: a hit at (0.50,
				// 0.60) against (0.4492, 0.584) gives about 0.0028, so that point is removed. At
				// most one point is removed per hit.
				if (Vector2.SqrMagnitude (tmpPos - pTargetPos) < 0.0081f) {
					gameData.listSpaNozzlePos.RemoveAt (i);
					Debug.LogWarning ("nozz num " + gameData.listSpaNozzlePos.Count);
					break;
				}
			}
		}

		private	void ProcessCategoryOver ()
		{
			// Both the completed flag and the category's presence in listSpaOverCategory are
			// needed.
			if (!gameData.listSpaOverCategory.Contains (curCategoryType) || !isCategoryFinished) {
				return;
			}

			AddWaterColorAlpha (false);
			requestAnimSignal.Dispatch (dressController.mCurCharacterController.selfCharacterName, (int)hero.animationId.WIN_KNEEL);
			buttonSelectByNameSignal.Dispatch (gameData.GetNextSpaCategoryName (curCategoryType));
		}

		private void PlaySoundEffect (bool pStart)
		{
			// Spray sound follows the Music layer's mute setting and needs an AudioSource on the
			// particle object.
			if (soundManager.IsLayerMuted (SoundLayer.Music)) {
				return;
			}
			if (waterParticle.GetComponent<AudioSource> () == null) {
				return;
			}
			if (pStart) {
				waterParticle.GetComponent<AudioSource>().Play();
			} else {
				waterParticle.GetComponent<AudioSource> ().Stop ();
			}

		}

		private	void ShowOrHidePlateEvent (bool pShow, AssetCategoryType pCategoryType)
		{
			bool isNozzleCategory = pCategoryType == AssetCategoryType.Spa_Cleanser || 
				pCategoryType == AssetCategoryType.Spa_Mask;

			Vector3 pos = isNozzleCategory ? showPos : hidePos;
			LeanTween.moveLocal (gameObject, pos, 0.2f);

			// curCategoryType is still the category being left, so its paint is cleared unless
			// that category was finished.
			if (!gameData.listSpaOverCategory.Contains (curCategoryType)) {
				cleanMainPaintSignal.Dispatch (curCategoryType, false);
			}

			// Non-nozzle categories return here, so curCategoryType keeps the last nozzle
			// category.
			if (!isNozzleCategory) {
				return;
			}

			curCategoryType = pCategoryType;
			InitPaintOverPosData ();
			AddWaterColorAlpha (false);
		}
	}
}
