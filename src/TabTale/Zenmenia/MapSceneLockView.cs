/*
 * Marks an object whose product is still locked and undoes the marking after a purchase. In Start
 * a locked 3D object has its material colors halved, while any other lock type is deactivated. A
 * successful purchase starts ResetGo on the main controller, which waits for the end of the frame
 * and checks the lock again. Once the product is unlocked, ResetGo restores the saved colors or
 * reactivates the object.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using strange.extensions.mediation.impl;
using Mono.Data.Sqlite;
using TabTale;

namespace TabTale.Zenmenia
{
	public class MapSceneLockView : GameView
	{
		[Inject]
		public InventoryStateModel inventoryStateModel{ get; set; }

		[Inject]
		public GameData gameData{ get; set; }

		[Inject]
		public GameMainController mainController { get; set; }

		[Inject]
		public PurchasedIAPSignal purchasedItemSignal{ get; set; }

		public LockGameObjectType lockType;

		public GameProductId gameProductId;

		/// <summary>
		/// Maps each dimmed material instance to its original colors, keyed by shader property
		/// name.
		/// </summary>
		private  Dictionary<Material, Dictionary<string, Color>> mMatColor;

		/// <summary>
		/// Divisor for the dimmed colors: 2 halves each channel.
		/// </summary>
		private float _ColorScale = 2.0f;

		protected override void Start ()
		{
			base.Start ();
			mMatColor = new Dictionary<Material, Dictionary<string, Color>> ();
			// The lock state is queried from the controller each time rather than cached.
			if (getSceneHasLocked) {
				if (lockType == LockGameObjectType.Three_DIm) {
					InitThreeDimRenderer ();
				} else {
					transform.gameObject.SetActive (false);
				}
			}
		}

		protected override void OnRegister ()
		{
			base.OnRegister ();
			purchasedItemSignal.AddListener (OnPurchase);
		}

		protected override void OnUnRegister ()
		{
			purchasedItemSignal.RemoveListener (OnPurchase);
			base.OnUnRegister ();
		}

		public void OnPurchase(PurchaseIAPResult purchaseIAPResult)
		{
			if (purchaseIAPResult.result == PurchaseResult.Ok) {
				// Started on the controller because a deactivated UI object cannot run its own
				// coroutines.
				mainController.StartCoroutine (ResetGo ());
			}
		}


		IEnumerator ResetGo()
		{
			yield return new WaitForEndOfFrame ();
			// Any successful purchase triggers this check, but only an unlock of this product
			// restores the object.
			if (!getSceneHasLocked && lockType == LockGameObjectType.Three_DIm) {
				ResetThreeDimRenderer ();
			} else if (!getSceneHasLocked && lockType == LockGameObjectType.UI) {
				transform.gameObject.SetActive (true);
			}
		}

		private bool getSceneHasLocked {
			get {
				return mainController.GetProdectIsLocked (gameProductId);
			}

		}



		private void InitThreeDimRenderer()
		{
			MeshRenderer[]  meshs =transform.GetComponentsInChildren<MeshRenderer> ();
			Dictionary<string, Color>  tempColorList; 
			foreach (MeshRenderer mr in meshs) {
				// Renderer.materials gives per-renderer instances and returns the same ones on
				// later calls, so ResetThreeDimRenderer finds these keys again.
				Material[] mats =  mr.materials;
				for (int i = 0; i < mats.Length; i++) {
					tempColorList = new Dictionary<string, Color>();
					if(mats[i].HasProperty("_Color"))
					{
						Color tColor = mats[i].GetColor("_Color");
						tempColorList.Add("_Color",tColor);
						// Example: (0.8, 0.6, 0.4, 1) becomes (0.4, 0.3, 0.2, 1); alpha is kept
						// here, but for _TintColor it is halved too.
						tColor = new Color(tColor.r/(1.0f*_ColorScale),tColor.g/(1.0f*_ColorScale),tColor.b/(1.0f*_ColorScale),tColor.a);
						mats[i].SetColor("_Color",tColor);
					}

					if(mats[i].HasProperty("_TintColor"))
					{
						Color tColor = mats[i].GetColor("_TintColor");
						tempColorList.Add("_TintColor",tColor);
						tColor = new Color(tColor.r/(1.0f*_ColorScale),tColor.g/(1.0f*_ColorScale),tColor.b/(1.0f*_ColorScale),tColor.a/(1.0f*_ColorScale));
						mats[i].SetColor("_TintColor",tColor);
					}

					if(mats[i].HasProperty("_SpecColor"))
					{
						tempColorList.Add("_SpecColor",mats[i].GetColor("_SpecColor"));
						// Specular and reflection are blacked out after their originals are saved.
						mats[i].SetColor("_SpecColor",Color.black);
					}

					if(mats[i].HasProperty("_ReflectColor"))
					{
						tempColorList.Add("_ReflectColor",mats[i].GetColor("_ReflectColor"));
						mats[i].SetColor("_ReflectColor",Color.black);
					}

					// Only materials with at least one of the four properties are remembered.
					if(tempColorList.Count >0)
					{
						mMatColor.Add(mats[i],tempColorList);
					}

					tempColorList = null;
				}
			}
		}

		private void ResetThreeDimRenderer()
		{
			MeshRenderer[]  meshs =transform.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer mr in meshs) {
				Material[] mats =  mr.materials;
				for (int i = 0; i < mats.Length; i++) {
					// Materials never dimmed are skipped, and a saved color is written back only
					// if the shader still has that property.
					if(mMatColor.ContainsKey(mats[i]))
					{
						foreach(KeyValuePair<string,Color> pairs in mMatColor[mats[i]])
						{
							if(mats[i].HasProperty(pairs.Key))
							{
								mats[i].SetColor(pairs.Key,pairs.Value);
							}
						}
					}
				}
			}
		}
	}
}
