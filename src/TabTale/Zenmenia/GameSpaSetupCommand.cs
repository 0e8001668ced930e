/*
 * Prepares a character for the spa steps. It takes the first SkinnedMeshRenderer under
 * makeupTarget whose material has _DetailTex3 and makes that object the makeup controller's
 * target. It builds a new CocoMakeupPaintKit on that object and stores it as the controller's main
 * kit. It then pre-paints the spa layers: two pimple passes at gameData.mRandPimplePos and six
 * full-canvas layers. Execute retains the command, and InitSpaPaintTextures releases it after the
 * last layer is painted.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GameSpaSetupCommand : strange.extensions.command.impl.Command
	{

		#region properties

		[Inject] public Transform makeupTarget { get; set; }
		[Inject] public GameData gameData { get; set; }
		/// <summary>
		/// Replaced in Execute by a new kit built on the found renderer, so the injected instance
		/// is not the one painted on.
		/// </summary>
		[Inject] public CocoMakeupPaintKit makeupPaintKit { get; set; }
		[Inject] public GameMakeupController makeupController { get; set; }

		#endregion

		#region overrides and base functions

		public override void Execute()
		{
			Retain();

			GameObject targetObj = null;
            // Reading renderer.material gives each renderer its own material instance. The search
            // stops at the first renderer whose material has _DetailTex3.
            SkinnedMeshRenderer[] totalRenderers = makeupTarget.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer renderer in totalRenderers) {
				if (renderer.material.HasProperty ("_DetailTex3")) {
					targetObj = renderer.gameObject;
					break;
				}
			}
			
			// If no renderer matched, targetObj is still null and this line throws a
			// NullReferenceException.
			makeupController.SetMakeupTarget (targetObj.transform, "_DetailTex1");

			makeupPaintKit = new CocoMakeupPaintKit (targetObj);
			makeupPaintKit.IsEraseMode = false;
			// Storing the kit on the controller lets SpaCleanMainPaintCommand reuse this same kit
			// later through mMainMakeupKit.
			makeupController.mMainMakeupKit = makeupPaintKit;

			InitSpaPaintTextures ();
		}

		#endregion

		/// <summary>
		/// Pimples are painted first, then six full-canvas layers in a fixed order. Release is
		/// called only after all of them, ending the Retain from Execute.
		/// </summary>
		private void InitSpaPaintTextures(){

			PaintPimples ();

			PaintOtherSpaTextures (MakeupStepType.FacePainting);

			PaintOtherSpaTextures (MakeupStepType.EyeShadow);

			PaintOtherSpaTextures (MakeupStepType.Cheek);

			PaintOtherSpaTextures (MakeupStepType.LipStick);

			PaintOtherSpaTextures (MakeupStepType.EyeLine);

			PaintOtherSpaTextures (MakeupStepType.EyeBrow);

			Release ();
			
		}

		// lipGloss and pimpleSwab
		private void PaintPimples(){

			// The first pass uses pimple_001 as brush, mask and pattern under the LipGloss step on
			// LipsArea1. BrushArea fill confines the pattern to the brush footprint.
			string spriteStr = "Spa/pimple_001";
			var mainMask = Resources.Load (spriteStr, typeof(Texture)) as Texture2D;
			
			makeupPaintKit.CurrentStepType = MakeupStepType.LipGloss;
			makeupPaintKit.SetCurrentCanvasLayer (MakeupCanvasLayer.LipsArea1);

			makeupPaintKit.CurrentBrush = new CocoMakeupBrush (mainMask);
			makeupPaintKit.CurrentPaintMask = new CocoMakeupMask (mainMask);
			makeupPaintKit.CurrentPattern = new CocoMakeupPattern (mainMask, CocoMakeupPattern.FillMode.BrushArea);
			
			makeupPaintKit.CurrentBrush.Size = 32;
			// Each position is its own stroke (Paint then PaintEnd) with a 32-pixel brush. An
			// empty mRandPimplePos paints nothing.
			for (int i = 0; i < gameData.mRandPimplePos.Length; i++) {
				makeupPaintKit.Paint (gameData.mRandPimplePos [i]);
				makeupPaintKit.PaintEnd ();
			}

			// The second pass stamps the same positions with pimple_002 under the PimpleSwab step
			// on the Mark layer.
			spriteStr = "Spa/pimple_002";
			mainMask = Resources.Load (spriteStr, typeof(Texture)) as Texture2D;
			
			makeupPaintKit.CurrentStepType = MakeupStepType.PimpleSwab;
			makeupPaintKit.SetCurrentCanvasLayer (MakeupCanvasLayer.Mark);

			makeupPaintKit.CurrentBrush = new CocoMakeupBrush (mainMask);
			makeupPaintKit.CurrentPaintMask = new CocoMakeupMask (mainMask);
			makeupPaintKit.CurrentPattern = new CocoMakeupPattern (mainMask,  CocoMakeupPattern.FillMode.BrushArea);
			
			makeupPaintKit.CurrentBrush.Size = 32;
			for (int i = 0; i < gameData.mRandPimplePos.Length; i++) {
				makeupPaintKit.Paint (gameData.mRandPimplePos [i]);
				makeupPaintKit.PaintEnd ();
			}
		}

		/// <summary>
		/// Fills one whole canvas layer for a spa step. The shared "brush/brush" texture is the
		/// brush, and the step's texture is both mask and CanvasArea pattern. For a step not in the
		/// switch, mainMask stays null and the kit keeps the step and layer from the previous call.
		/// </summary>
		private void PaintOtherSpaTextures(MakeupStepType pTargetType){

			var brushMask = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
			Texture2D mainMask = null;
			CocoMakeupPattern.FillMode fillMode = CocoMakeupPattern.FillMode.CanvasArea;
			switch (pTargetType) {
			case MakeupStepType.FacePainting:
				makeupPaintKit.CurrentStepType = MakeupStepType.FacePainting;
				// These step-to-layer and texture pairs match SpaCleanMainPaintCommand's
				// categories, so a later erase there removes what is painted here.
				makeupPaintKit.SetCurrentCanvasLayer (7);
				mainMask = Resources.Load ("Spa/cleanser_002", typeof(Texture)) as Texture2D;
				break;
			case MakeupStepType.EyeShadow:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeShadow;
				makeupPaintKit.SetCurrentCanvasLayer (3);
				mainMask = Resources.Load ("Spa/mask_004", typeof(Texture)) as Texture2D;
				break;
			case MakeupStepType.Cheek:
				makeupPaintKit.CurrentStepType = MakeupStepType.Cheek;
				makeupPaintKit.SetCurrentCanvasLayer (2);
				mainMask = Resources.Load ("Spa/noseStrip_001", typeof(Texture)) as Texture2D;
				break;
			case MakeupStepType.LipStick:
				makeupPaintKit.CurrentStepType = MakeupStepType.LipStick;
				makeupPaintKit.SetCurrentCanvasLayer (4);
				mainMask = Resources.Load ("Spa/steam_001", typeof(Texture)) as Texture2D;
				break;
			case MakeupStepType.EyeLine:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeLine;
				makeupPaintKit.SetCurrentCanvasLayer (5);
				mainMask = Resources.Load ("Spa/pouch_001", typeof(Texture)) as Texture2D;
				break;
			case MakeupStepType.EyeBrow:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeBrow;
				makeupPaintKit.SetCurrentCanvasLayer (6);
				mainMask = Resources.Load ("Spa/concealer", typeof(Texture)) as Texture2D;
				break;
			}

			makeupPaintKit.CurrentBrush = new CocoMakeupBrush (brushMask);
			makeupPaintKit.CurrentPaintMask = new CocoMakeupMask (mainMask);
			makeupPaintKit.CurrentPattern = new CocoMakeupPattern (mainMask, fillMode);
			
			// The brush is twice the screen width and centred at (0.5, 0.5), so one dab covers the
			// canvas. For example, a screen 1080 pixels wide gives a 2160 brush.
			makeupPaintKit.CurrentBrush.Size = Screen.width*2;
			makeupPaintKit.Paint(new Vector2(0.5f,0.5f));
			makeupPaintKit.PaintEnd();

		}
		
	}
}
