/*
 * Configures one makeup step from an injected category and pattern texture. The switch fills the
 * shared MakeupStepData with the brush and erase masks, a region canvas mask, a layer id, the
 * pattern and the CanvasArea fill mode. Lip and cheek data go to SetMakeupData; eyeline and eye
 * shadow data go to SetMakeupEyeShadowData. The brush size is then sent through the update method
 * for the same family. For a category outside the switch nothing is set, because updateBrushSize
 * stays false.
 */
using UnityEngine;
using strange.extensions.command.impl;
using TabTale;

namespace TabTale.Zenmenia
{
	public class GameMakeupSetupCommand : Command
	{
		
		[Inject]
		public AssetCategoryType targetCategoryType{ get; set; }

		[Inject]
		public Texture2D targetTexture{ get; set;}

		[Inject]
		public MakeupStepData makeupStepData{ get; set;}

		[Inject]
		public GameMakeupController makeupController{ get; set; }

		/// <summary>
		/// Per-execution state; updateBrushSize starts false so unmatched categories skip the brush
		/// update.
		/// </summary>
		private float brushSize;
		private Texture2D brushTexture;
		private bool updateBrushSize;

		public override void Execute ()
		{
			switch (targetCategoryType) {
			// Lipstick and lip gloss share the lipstick mask, layer 1 and size 50, and differ only
			// in step type.
			case AssetCategoryType.Makeup_Lipstick:
				updateBrushSize = true;
				// Resources.Load returns null for a missing asset, and the as cast gives null for
				// a non-Texture2D, so both masks can end up null.
				brushTexture = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 50;
				makeupStepData.stepType = MakeupStepType.LipStick;
				makeupStepData.layerId = 1;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load ("Makeup/lipstick_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = CocoMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData (makeupStepData);
				break;
			case AssetCategoryType.Makeup_Lipgloss:
				updateBrushSize = true;
				brushTexture = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 50;
				makeupStepData.stepType = MakeupStepType.LipGloss;
				makeupStepData.layerId = 1;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load ("Makeup/lipstick_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = CocoMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData (makeupStepData);
				break;
			// Cheek uses its own mask on layer 2 with the largest brush, 100.
			case AssetCategoryType.Makeup_Cheek:
				updateBrushSize = true;
				brushTexture = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 100;
				makeupStepData.stepType = MakeupStepType.Cheek;
				makeupStepData.layerId = 2;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load ("Makeup/cheek_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = CocoMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData (makeupStepData);
				break;
			// Eyeline uses layer 4 and size 65 but goes through the eye shadow setter, like eye
			// shadow on layer 3.
			case AssetCategoryType.Makeup_Eyeline:
				updateBrushSize = true;
				brushTexture = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 65;
				makeupStepData.stepType = MakeupStepType.EyeLine;
				makeupStepData.layerId = 4;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load ("Makeup/eyeline_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = CocoMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupEyeShadowData (makeupStepData);
				break;
			case AssetCategoryType.Makeup_EyeShadow:
				updateBrushSize = true;
				brushTexture = Resources.Load ("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 65;
				makeupStepData.stepType = MakeupStepType.EyeShadow;
				makeupStepData.layerId = 3;
				makeupStepData.brushMask = Resources.Load ("brush/brush") as Texture2D;
				makeupStepData.eraseMask = Resources.Load ("brush/brush") as Texture2D;
				makeupStepData.canvasMask = Resources.Load ("Makeup/eyeshadow_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = CocoMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupEyeShadowData (makeupStepData);
				break;
			}

			if (updateBrushSize)
			{
				// Example: Makeup_Cheek calls UpdateBrushSize(100), while Makeup_Eyeline calls
				// UpdateEyeShadowBrushSize(65).
				if (targetCategoryType != AssetCategoryType.Makeup_EyeShadow
					&& targetCategoryType != AssetCategoryType.Makeup_Eyeline) {
					makeupController.UpdateBrushSize (brushSize);
				}
				else
				{
					makeupController.UpdateEyeShadowBrushSize (brushSize);
				}
			}
		}
	}
}
