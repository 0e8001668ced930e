/*
 * Paints makeup onto textures of one renderer. Each layer id gets a 512×512 RGBA canvas, created
 * on first use and set on the material property named _DetailTex plus the id.
 * SetCurrentCanvasLayer must come before Paint, or Paint does nothing. Paint maps a UV point to
 * canvas pixels and stamps the brush, filling the gap from the previous point until PaintEnd
 * closes the stroke. Each stamp weighs the brush alpha by the mask alpha, then either fades pixels
 * toward clear or blends in the pattern colour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Paints on one renderer: a readable canvas texture per layer id on its material, stamped by the
	/// current brush with the current pattern, through the current mask.
	/// </summary>
	public class CocoMakeupPaintKit
	{
		private const int CanvasSize = 512;
		private const string CanvasPropertyPrefix = "_DetailTex";

		private Renderer mRenderer;
		private Dictionary<int, Texture2D> mCanvases = new Dictionary<int, Texture2D>();
		private Texture2D mCurrentCanvas;
		private bool mInStroke;
		private Vector2 mLastPoint;

		public CocoMakeupBrush CurrentBrush { get; set; }
		public CocoMakeupMask CurrentPaintMask { get; set; }
		public CocoMakeupPattern CurrentPattern { get; set; }
		public bool IsEraseMode { get; set; }
		public MakeupStepType CurrentStepType { get; set; }

		public CocoMakeupPaintKit()
		{
		}

		public CocoMakeupPaintKit(GameObject pTarget)
		{
			mRenderer = pTarget.GetComponent<Renderer>();
		}

		/// <summary>
		/// Creates and binds a canvas only the first time a layer id is asked for; for example, id
		/// 3 makes a texture set on property _DetailTex3.
		/// </summary>
		private Texture2D GetCanvas(int pLayerId)
		{
			Texture2D tCanvas;
			if (!mCanvases.TryGetValue(pLayerId, out tCanvas))
			{
				tCanvas = new Texture2D(CanvasSize, CanvasSize, TextureFormat.RGBA32, false);
				tCanvas.name = CanvasPropertyPrefix + pLayerId;
				mCanvases.Add(pLayerId, tCanvas);
				mRenderer.material.SetTexture(tCanvas.name, tCanvas);
			}
			return tCanvas;
		}

		public void SetCurrentCanvasLayer(int pLayerId)
		{
			mCurrentCanvas = GetCanvas(pLayerId);
		}

		public void SetCurrentCanvasLayer(MakeupCanvasLayer pLayer)
		{
			SetCurrentCanvasLayer((int)pLayer);
		}

		/// <summary>
		/// Stamps the brush at the canvas point; within a stroke, also along the way from the last point.
		/// </summary>
		public void Paint(Vector2 pUV)
		{
			if (mCurrentCanvas == null || CurrentBrush == null || CurrentBrush.Size <= 0)
				return;
			// UV runs from 0 to 1, so (0.5, 0.25) becomes pixel (256, 128).
			Vector2 tPoint = pUV * CanvasSize;
			int tSteps = 1;
			// Inside a stroke, stamps are spaced at most a quarter of the brush size apart, and
			// never less than 1 pixel. With Size 40 and a 50-pixel move, the spacing is 10, which
			// gives 5 stamps at t = 0.2 to 1.0. The last stamp lands on the new point, and the
			// previous point is not stamped again.
			if (mInStroke)
				tSteps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(mLastPoint, tPoint) / Mathf.Max(1f, CurrentBrush.Size / 4f)));
			for (int i = 1; i <= tSteps; i++)
				Stamp(mInStroke ? Vector2.Lerp(mLastPoint, tPoint, (float)i / tSteps) : tPoint);
			// Uploads the changed pixels once per Paint call, not once per stamp.
			mCurrentCanvas.Apply();
			mLastPoint = tPoint;
			mInStroke = true;
		}

		public void PaintEnd()
		{
			mInStroke = false;
		}

		private void Stamp(Vector2 pCenter)
		{
			float tSize = CurrentBrush.Size;
			float tLeft = pCenter.x - tSize / 2f, tBottom = pCenter.y - tSize / 2f;
			// The brush square's pixel box is clamped to the canvas, so the parts past an edge are
			// dropped, not wrapped.
			int tMinX = Mathf.Max(0, Mathf.FloorToInt(tLeft)), tMaxX = Mathf.Min(CanvasSize - 1, Mathf.CeilToInt(tLeft + tSize));
			int tMinY = Mathf.Max(0, Mathf.FloorToInt(tBottom)), tMaxY = Mathf.Min(CanvasSize - 1, Mathf.CeilToInt(tBottom + tSize));
			for (int y = tMinY; y <= tMaxY; y++)
			{
				for (int x = tMinX; x <= tMaxX; x++)
				{
					// Gives the pixel centre's place inside the brush square as 0..1. Pixels of
					// the rounded-out box that fall outside the square are skipped.
					float tBrushU = (x + 0.5f - tLeft) / tSize, tBrushV = (y + 0.5f - tBottom) / tSize;
					if (tBrushU < 0 || tBrushU > 1 || tBrushV < 0 || tBrushV > 1)
						continue;
					float tCanvasU = (x + 0.5f) / CanvasSize, tCanvasV = (y + 0.5f) / CanvasSize;
					// No mask means the whole canvas takes paint.
					float tWeight = CurrentBrush.GetAlpha(tBrushU, tBrushV) * (CurrentPaintMask == null ? 1f : CurrentPaintMask.GetAlpha(tCanvasU, tCanvasV));
					if (tWeight <= 0)
						continue;
					Color tOld = mCurrentCanvas.GetPixel(x, y);
					if (IsEraseMode)
					{
						// Erasing fades the pixel toward transparent by the weight and needs no
						// pattern.
						mCurrentCanvas.SetPixel(x, y, Color.Lerp(tOld, Color.clear, tWeight));
						continue;
					}
					if (CurrentPattern == null)
						continue;
					// CanvasArea samples a pattern fixed to the canvas, which the brush uncovers.
					// BrushArea stretches the whole pattern over each stamp.
					Color tColor = CurrentPattern.fillMode == CocoMakeupPattern.FillMode.CanvasArea
						? CurrentPattern.GetColor(tCanvasU, tCanvasV)
						: CurrentPattern.GetColor(tBrushU, tBrushV);
					// The pattern's alpha scales the weight, and the colour itself is laid down
					// opaque. A pattern pixel with alpha 0.5 therefore blends half as strongly.
					tWeight *= tColor.a;
					tColor.a = 1f;
					if (tWeight > 0)
						mCurrentCanvas.SetPixel(x, y, Color.Lerp(tOld, tColor, tWeight));
				}
			}
		}
	}

	/// <summary>
	/// The brush's shape: its texture's alpha across a square of Size canvas pixels.
	/// </summary>
	public class CocoMakeupBrush
	{
		private Texture2D mTexture;

		public float Size { get; set; }

		public CocoMakeupBrush(Texture2D pTexture)
		{
			mTexture = pTexture;
			// Size starts as the texture width in canvas pixels. A null texture gives 0, and then
			// Paint does nothing.
			Size = pTexture != null ? pTexture.width : 0;
		}

		public float GetAlpha(float pU, float pV)
		{
			return mTexture != null ? mTexture.GetPixelBilinear(pU, pV).a : 0f;
		}
	}

	/// <summary>
	/// Where the canvas takes paint: its texture's alpha over the canvas.
	/// </summary>
	public class CocoMakeupMask
	{
		private Texture2D mTexture;

		public CocoMakeupMask(Texture2D pTexture)
		{
			mTexture = pTexture;
		}

		public float GetAlpha(float pU, float pV)
		{
			// A mask built on a null texture returns 0, which blocks all paint, unlike having no
			// mask at all.
			return mTexture != null ? mTexture.GetPixelBilinear(pU, pV).a : 0f;
		}
	}

	/// <summary>
	/// The paint's colours: read at the canvas point, or spread over the brush.
	/// </summary>
	public class CocoMakeupPattern
	{
		public enum FillMode { CanvasArea, BrushArea }

		private Texture2D mTexture;
		public FillMode fillMode;

		public CocoMakeupPattern(Texture2D pTexture, FillMode pFillMode)
		{
			mTexture = pTexture;
			fillMode = pFillMode;
		}

		public Color GetColor(float pU, float pV)
		{
			// A null pattern texture gives clear, whose alpha of 0 zeroes the weight, so nothing
			// is painted.
			return mTexture != null ? mTexture.GetPixelBilinear(pU, pV) : Color.clear;
		}
	}
}
