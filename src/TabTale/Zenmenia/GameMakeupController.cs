/*
 * Sets up makeup steps on the current character and turns drags into paint strokes. Each step
 * setter looks up a dress category's mesh through the dress controller, reuses or creates the
 * paint kit cached for that mesh, loads the step's layer, brush, masks and pattern, and makes that
 * kit and mesh current. Drags then raycast the current mesh's collider and paint at the hit
 * texture coordinate. A step must be set before a drag starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Paints makeup on the main doll: a kit on the head and one on the eye shadow mesh, each set up by
	/// its step; a drag over the face that starts off the UI paints with the kit set last.
	/// </summary>
	public class GameMakeupController : GameView
	{
		[Inject]
		public GamePlayerDressController dressController { get; set; }
		[Inject]
		public GameMainController mainController { get; set; }
		[Inject]
		public DragGestureSignal dragGestureSignal { get; set; }

		/// <summary>
		/// One kit per mesh transform, so repeating a step on the same mesh reuses its kit; only
		/// ClearMakeupDataAssets empties this.
		/// </summary>
		private Dictionary<Transform, CocoMakeupPaintKit> mKits = new Dictionary<Transform, CocoMakeupPaintKit>();
		private CocoMakeupPaintKit mHeadKit;
		private CocoMakeupPaintKit mEyeShadowKit;
		/// <summary>
		/// Decided once when a drag starts and kept for the rest of that drag.
		/// </summary>
		private bool mIsPainting;
		/// <summary>
		/// Set only when SetMakeupStep finds a mesh; the reset methods and SetMakeupTarget clear
		/// it.
		/// </summary>
		private bool mHasStep;

		public CocoMakeupPaintKit mMainMakeupKit;
		public CocoMakeupPaintKit MakeupKit { get { return mMainMakeupKit; } private set { mMainMakeupKit = value; } }
		public Transform MakeupTargetTrans { get; private set; }

		protected override void OnRegister()
		{
			base.OnRegister();
			dragGestureSignal.AddListener(ProcessDragGesture);
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
		}

		protected override void OnUnRegister()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			base.OnUnRegister();
		}

		public void SetMakeupData(MakeupStepData pData)
		{
			mHeadKit = SetMakeupStep(AssetCategoryType.Basic_Head, pData);
		}

		public void SetMakeupEyeShadowData(MakeupStepData pData)
		{
			mEyeShadowKit = SetMakeupStep(AssetCategoryType.Makeup_EyeShadow, pData);
		}

		/// <summary>
		/// Changes only the head kit; does nothing while the head step found no mesh.
		/// </summary>
		public void UpdateBrushSize(float pSize)
		{
			if (mHeadKit != null)
				mHeadKit.CurrentBrush.Size = pSize;
		}

		public void UpdateEyeShadowBrushSize(float pSize)
		{
			if (mEyeShadowKit != null)
				mEyeShadowKit.CurrentBrush.Size = pSize;
		}

		/// <summary>
		/// Returns null when there is no mesh; the current kit, target and mHasStep then keep their
		/// earlier values.
		/// </summary>
		private CocoMakeupPaintKit SetMakeupStep(AssetCategoryType pTargetCategory, MakeupStepData pData)
		{
			CocoAssetData tTargetData = dressController.mCurCharacterController == null ? null : dressController.mCurCharacterController.GetDressupStatusRef(pTargetCategory);
			if (tTargetData == null || tTargetData.targetSMRs.Length == 0 || tTargetData.targetSMRs[0] == null)
			{
				Debug.LogWarning("No " + pTargetCategory + " mesh to paint on");
				return null;
			}
			Transform tTarget = tTargetData.targetSMRs[0].transform;
			CocoMakeupPaintKit tKit;
			if (!mKits.TryGetValue(tTarget, out tKit))
			{
				tKit = new CocoMakeupPaintKit(tTarget.gameObject);
				mKits.Add(tTarget, tKit);
			}
			// The drag handler raycasts against this MeshCollider, so the mesh needs one before it
			// can be painted.
			if (tTarget.GetComponent<MeshCollider>() == null)
				tTarget.gameObject.AddComponent<MeshCollider>();

			tKit.IsEraseMode = false;
			tKit.SetCurrentCanvasLayer(pData.layerId);
			tKit.CurrentBrush = new CocoMakeupBrush(pData.brushMask);
			tKit.CurrentPaintMask = new CocoMakeupMask(pData.canvasMask);
			tKit.CurrentPattern = new CocoMakeupPattern(pData.patternMask, pData.patternFillMode);
			// PaintEnd is called here as at the end of a drag, before the kit becomes the current
			// one.
			tKit.PaintEnd();
			// The last step set wins: after the head step and then the eye shadow step, drags
			// paint with the eye shadow kit.
			MakeupKit = tKit;
			MakeupTargetTrans = tTarget;
			mHasStep = true;
			return tKit;
		}

		/// <summary>
		/// Paints on this mesh with a kit the caller sets; drags do not paint by themselves.
		/// </summary>
		public void SetMakeupTarget(Transform pTarget, string pTextureName)
		{
			ResetCurrentStepType();
			if (pTarget.GetComponent<MeshCollider>() == null)
				pTarget.gameObject.AddComponent<MeshCollider>();
			// MakeupKit is left as it was, so the caller must set the kit it wants.
			MakeupTargetTrans = pTarget;
		}

		public void ResetCurrentStepType()
		{
			mHasStep = false;
			mIsPainting = false;
		}

		/// <summary>
		/// Cached kits survive this; Clean also drops them.
		/// </summary>
		public void ResetAll()
		{
			ResetCurrentStepType();
			mHeadKit = null;
			mEyeShadowKit = null;
			MakeupKit = null;
			MakeupTargetTrans = null;
		}

		public void ClearMakeupDataAssets()
		{
			mKits.Clear();
		}

		public void Clean()
		{
			ResetAll();
			ClearMakeupDataAssets();
		}

		/// <summary>
		/// A scene change ends a makeup step; a target set by SetMakeupTarget stays until its scene calls Clean.
		/// </summary>
		private void OnSceneLoaded(Scene pScene, LoadSceneMode pMode)
		{
			if (mHasStep)
				ResetAll();
		}

		private void ProcessDragGesture(DragGesture pDragGesture)
		{
			if (pDragGesture.Phase == ContinuousGesturePhase.Started)
				mIsPainting = mHasStep && MakeupKit != null && !mainController.IsUGUITouched;
			if (!mIsPainting)
				return;
			if (pDragGesture.Phase == ContinuousGesturePhase.Ended)
			{
				mIsPainting = false;
				MakeupKit.PaintEnd();
				return;
			}

			Ray ray = Camera.main.ScreenPointToRay(pDragGesture.Position);
			MeshCollider faceCollider = MakeupTargetTrans.GetComponent<MeshCollider>();
			RaycastHit hit;
			// The ray may reach at most 5 units; a miss calls PaintEnd, as the end of a drag does.
			if (faceCollider.Raycast(ray, out hit, 5))
				MakeupKit.Paint(hit.textureCoord);
			else
				MakeupKit.PaintEnd();
		}
	}
}
