/*
 * Places a scaled shadow object under a character doll and keeps it beneath the doll's "Bip001"
 * child every frame. The shadow is created as soon as the view registers. The character name comes
 * from initCharacterSignal, and is taken only when that signal names this object's transform as
 * the doll.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GamePlayerShadowController : GameView
	{	
		private string selfCharacterName;
		private string shadowPrefab = "ModelPrefabs/doll_yinying";
		/// <summary>
		/// Lifts the shadow 0.003 units above the feet height to keep it from sitting exactly on
		/// the floor.
		/// </summary>
		public Vector3 offsetPos = Vector3.up * 0.003f;
		public Vector3 scale = Vector3.one * 6f;
		private float toScaleFactor = 6f;
		public Color tarfgetColor = Color.clear;

		private GameObject shadowTrans;

		//Shadow ground root of bone
		public Transform shadowFlowTrans;

		private Material targetMaterial;
		private float minShadowDis = 0f;
		private bool initMinDis = false;

		[Inject]
		public InitCharacterSignal initCharacterSignal { get; set; }

		protected override void OnRegister() 
		{

			base.OnRegister();

			initCharacterSignal.AddListener(InitCharacterEvent);

			InitShadow();


		}

		protected override void OnUnRegister() 
		{

			initCharacterSignal.RemoveListener(InitCharacterEvent);

			base.OnUnRegister();
		}

		void Update()
		{
			if(shadowFlowTrans == null)
				return;
			
			if(shadowTrans == null)
				return;

			// World position follows the bone, then the local y is zeroed so the shadow stays on
			// the parent's ground plane as the bone moves up and down.
			shadowTrans.transform.position = shadowFlowTrans.position;
			var localPos = shadowTrans.transform.localPosition;
			localPos.y = 0;

			localPos += offsetPos;
			shadowTrans.transform.localPosition = localPos;
		}

		private void InitCharacterEvent(CocoCharacterData pTargetData)
		{
			// Every character creation dispatches this signal, so the transform check keeps other
			// dolls' data out.
			if(pTargetData.targetBoneTrans != transform)
				return;

			selfCharacterName = pTargetData.targetPersonName;
		}

		private void InitShadow()
		{
			// shadow position root
			shadowTrans = Instantiate(Resources.Load(shadowPrefab, typeof(GameObject))) as GameObject;
			shadowTrans.transform.SetParent(transform);
			shadowTrans.transform.localScale = scale;

			// Find with a plain name searches direct children only; if none matches, Update does
			// nothing.
			shadowFlowTrans = transform.Find("Bip001");

			targetMaterial = shadowTrans.GetComponent<Renderer>().material;
			// Renderer.material gives this shadow its own material instance, and its starting
			// color is kept in tarfgetColor.
			tarfgetColor = targetMaterial.color;
		}



	}
}
