/*
 * Paints or erases one spa layer across the whole face. It reuses the main paint kit that
 * GameSpaSetupCommand stored on the makeup controller. The category picks the step type, canvas
 * layer and texture, with the same pairs as that setup. isErase sets the kit's erase mode before a
 * single full-canvas dab. Execute retains the command and InitMainPaintKitData releases it after
 * PaintEnd.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class SpaCleanMainPaintCommand : strange.extensions.command.impl.Command
    {
		#region properties

		[Inject] public AssetCategoryType targetCategoryType { get; set; }
		[Inject] public GameMakeupController makeupController { get; set; }
		/// <summary>
		/// Replaced in Execute by makeupController.mMainMakeupKit, so drawing goes onto the kit
		/// built during spa setup.
		/// </summary>
		[Inject] public CocoMakeupPaintKit makeupPaintKit { get; set; }
		[Inject] public bool isErase { get; set; }
		#endregion

		#region overrides and base functions

		public override void Execute() {
			Retain ();

			makeupPaintKit = makeupController.mMainMakeupKit;

			InitMainPaintKitData ();
		}

		#endregion

		private void InitMainPaintKitData(){

			var brushMask = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
			Texture2D mainMask = null;
			CocoMakeupPattern.FillMode fillMode = CocoMakeupPattern.FillMode.CanvasArea;
			// A category not listed leaves mainMask null and keeps the kit's previous step and
			// layer.
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Cleanser:
				makeupPaintKit.CurrentStepType = MakeupStepType.FacePainting;
				makeupPaintKit.SetCurrentCanvasLayer (7);
				mainMask = Resources.Load ("Spa/cleanser_002", typeof(Texture)) as Texture2D;
				break;
			case AssetCategoryType.Spa_Mask:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeShadow;
				makeupPaintKit.SetCurrentCanvasLayer (3);
				mainMask = Resources.Load ("Spa/mask_004", typeof(Texture)) as Texture2D;
				break;
			case AssetCategoryType.Spa_Nosestrip:
				makeupPaintKit.CurrentStepType = MakeupStepType.Cheek;
				makeupPaintKit.SetCurrentCanvasLayer (2);
				mainMask = Resources.Load ("Spa/nosestrip_001", typeof(Texture)) as Texture2D;
				break;
			case AssetCategoryType.Spa_Steam:
				Debug.Log ("asdas");
				makeupPaintKit.CurrentStepType = MakeupStepType.LipStick;
				makeupPaintKit.SetCurrentCanvasLayer (4);
				mainMask = Resources.Load ("Spa/steam_001", typeof(Texture)) as Texture2D;
				break;
			case AssetCategoryType.Spa_Pouch:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeLine;
				makeupPaintKit.SetCurrentCanvasLayer (5);
				mainMask = Resources.Load ("Spa/pouch_001", typeof(Texture)) as Texture2D;
				break;
			case AssetCategoryType.Spa_Concealer:
				makeupPaintKit.CurrentStepType = MakeupStepType.EyeBrow;
				makeupPaintKit.SetCurrentCanvasLayer (6);
				mainMask = Resources.Load ("Spa/concealer", typeof(Texture)) as Texture2D;
				break;
			}

			// The erase flag is set before the dab, so the same call either paints the layer or
			// clears it.
			makeupPaintKit.IsEraseMode = isErase;
			makeupPaintKit.CurrentBrush = new CocoMakeupBrush (brushMask);
			makeupPaintKit.CurrentPaintMask = new CocoMakeupMask (mainMask);
			makeupPaintKit.CurrentPattern = new CocoMakeupPattern (mainMask, fillMode);

			// The brush is twice the screen width and centred, so one dab covers the canvas. For
			// example, a screen 1280 pixels wide gives a 2560 brush.
			makeupPaintKit.CurrentBrush.Size = Screen.width*2;
			makeupPaintKit.Paint(new Vector2(0.5f,0.5f));
			makeupPaintKit.PaintEnd();

			Release ();
		}
		
	}
}
