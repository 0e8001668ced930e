/*
 * Applies stored face-design choices to the character this component sits on, driven by two
 * signals on the shared GameData. Each handler first drops events whose Transform is not this
 * object's, so one broadcast can reach every character while only the matching one reacts.
 * SetMorphValue maps a design step to one or more asset categories. Shape steps select one of six
 * morph channels in a block on the asset's first skinned mesh, while the skin step tints every
 * material on the head and body meshes. Listeners are added in OnRegister and removed in
 * OnUnRegister with the same delegates.
 */
using UnityEngine;
using TabTale.Zenmenia;
using UnityEngine.Events;
using strange.extensions.context.api;
using strange.extensions.implicitBind;

public class GameMorphController : TabTale.GameView
{
	[Inject]
	public GameData gameData { get; set; }

	private DesignFaceStep curDesignFaceStep;

	protected override void OnRegister()
	{
		base.OnRegister();
		gameData.setTargetMorphValueSignal.AddListener(ProcessTargetMorphEvent);
		gameData.setTargetMorphValueByIndexSignal.AddListener(ProcessSetMorphValueByIndexEvent);
	}

	protected override void OnUnRegister()
	{
		gameData.setTargetMorphValueSignal.RemoveListener(ProcessTargetMorphEvent);
		gameData.setTargetMorphValueByIndexSignal.RemoveListener(ProcessSetMorphValueByIndexEvent);
		base.OnUnRegister();
	}

	/// <summary>
	/// Replays the whole saved design: each step key in DesignFaceDataDic is passed to
	/// SetMorphValue with the index stored for it.
	/// </summary>
	private void ProcessTargetMorphEvent(Transform pTrans)
	{
		if (pTrans != transform)
		{
			return;
		}
		foreach (DesignFaceStep pStep in gameData.DesignFaceDataDic.Keys)
		{
			SetMorphValue(pStep, gameData.DesignFaceDataDic[pStep]);
		}
	}

	private void ProcessSetMorphValueByIndexEvent(Transform pTrans, DesignFaceStep pStep, int pIndex)
	{
		if (pTrans != transform)
		{
			return;
		}
		SetMorphValue(pStep, pIndex);
	}

	/// <summary>
	/// Steps not listed in the switch do nothing. The Eye step drives four categories with the same
	/// index, so the head's eye block and the three eye-makeup assets stay in step.
	/// </summary>
	public void SetMorphValue(DesignFaceStep pStep, int pIndex)
	{
		switch (pStep)
		{
			case DesignFaceStep.Face:
				SetSingleMorphValue(pIndex, 6, AssetCategoryType.Basic_Head);
				break;
			case DesignFaceStep.Eye:
				SetSingleMorphValue(pIndex, 18, AssetCategoryType.Basic_Head);
				SetSingleMorphValue(pIndex, 0, AssetCategoryType.Makeup_Eyecolor);
				SetSingleMorphValue(pIndex, 0, AssetCategoryType.Makeup_Eyelash);
				SetSingleMorphValue(pIndex, 0, AssetCategoryType.Makeup_EyeShadow);
				break;
			case DesignFaceStep.Nose:
				SetSingleMorphValue(pIndex, 12, AssetCategoryType.Basic_Head);
				break;
			case DesignFaceStep.Mouth:
				SetSingleMorphValue(pIndex, 0, AssetCategoryType.Basic_Head);
				break;
			case DesignFaceStep.Skin:
				SetSkinColorValue(pIndex, AssetCategoryType.Basic_Head);
				SetSkinColorValue(pIndex, AssetCategoryType.Basic_Body);
				break;
		}
	}

	/// <summary>
	/// Makes the block of six morph channels starting at pStartIndex a one-hot choice: channel
	/// pStartIndex + pIndex goes to 100 percent and the other five to 0. Example: pStartIndex 6 and
	/// pIndex 2 set channel 8 to 100 and channels 6, 7, 9, 10 and 11 to 0. An index outside 0 to 5
	/// leaves all six at 0. A missing controller, asset or MegaMorph makes the call return without
	/// change.
	/// </summary>
	private void SetSingleMorphValue(int pIndex, int pStartIndex, AssetCategoryType pType)
	{
		GameCharacterController controller = transform.GetComponent<GameCharacterController>();
		if (controller == null)
		{
			return;
		}
		CocoAssetData targetHead = controller.GetDressupStatusRef(pType);
		if (targetHead == null)
		{
			return;
		}
		MegaMorph target = targetHead.targetSMRs[0].GetComponent<MegaMorph>();
		if (target == null)
		{
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			float targetPercent = pIndex == i ? 100 : 0;
			target.SetPercent(pStartIndex + i, targetPercent);
		}
	}

	/// <summary>
	/// Applies one color to every material on every skinned mesh of the asset. Reading
	/// Renderer.materials gives per-renderer material instances, so renderers elsewhere that share
	/// the source material are not tinted.
	/// </summary>
	private void SetSkinColorValue(int pIndex, AssetCategoryType pType)
	{
		GameCharacterController controller = transform.GetComponent<GameCharacterController>();
		if (controller == null)
		{
			return;
		}
		CocoAssetData targetHead = controller.GetDressupStatusRef(pType);
		if (targetHead == null)
		{
			return;
		}
		Color targetColor = GetColorByIndex(pIndex);
		for (int i = 0; i < targetHead.targetSMRs.Length; i++)
		{
			foreach (Material m in targetHead.targetSMRs[i].materials)
			{
				m.color = targetColor;
			}
		}
	}

	/// <summary>
	/// Indices 0 to 5 pick a fixed preset; any other value falls through the switch and returns
	/// white.
	/// </summary>
	private Color GetColorByIndex(int pIndex)
	{
		Color targetColor = Color.white;
		switch (pIndex)
		{
			case 0:
				targetColor = new Color(1f, 0.941176474f, 0.909803927f, 0f);
				break;
			case 1:
				targetColor = new Color(1f, 0.8980392f, 0.8352941f, 0f);
				break;
			case 2:
				targetColor = new Color(0.98039216f, 0.7921569f, 0.8039216f, 0f);
				break;
			case 3:
				targetColor = new Color(0.9254902f, 0.7137255f, 0.5921569f, 0f);
				break;
			case 4:
				targetColor = new Color(0.8980392f, 0.654902f, 0.53333336f, 0f);
				break;
			case 5:
				targetColor = new Color(0.80784315f, 0.49803922f, 0.34509805f, 0);
				break;
		}

		return targetColor;
	}
}
