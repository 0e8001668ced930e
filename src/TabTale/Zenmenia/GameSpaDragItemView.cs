/*
 * Runs a press-and-hold spa tool, either perfume or steam, that the player drags over the
 * character. Pressing lifts the tool onto a shared drag parent, hides related objects, swaps
 * sprite and transform, and sets startOperation. While it is set, Update keeps the category's
 * particle effect under the tool tip, plays it with sound and advances a progress bar, dispatching
 * the category-over signal once when the bar fills. Releasing restores everything, resets the bar,
 * stops the effect, requests animations and lets ProcessCategoryOver move to the next step. A
 * hidden bar reads as 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameSpaDragItemView : GameView , IPointerDownHandler , IPointerUpHandler , IBeginDragHandler , IDragHandler , IEndDragHandler
	{
		[Inject]
		public GameMakeupController makeupController { get; set; }

		[Inject]
		public GamePlayerDressController dressController { get; set; }

		[Inject]
		public RequestPlayAnimSignal requestAnimSignal { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }

		[Inject]
		public ShowOrHideSpaPlateSignal showSpaPlateSignal { get; set; }

		[Inject]
		public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal { get; set; }

		//dispatch任务完成的分类，让plate组件做出相应的动作。
		[Inject]
		public SpaCategoryOverSignal spaCategoryOverSignal { get; set; }

		public AssetCategoryType targetCategoryType;

		public GameObject[] hideObjs;

		private Vector3 recordScale;
		private Vector3 recordPos;
		/// <summary>
		/// toolPosOffSet is applied in the tool's own local space after it is placed at the
		/// pointer; toolRayPos marks the tip, also in local space, which the particle effect
		/// follows.
		/// </summary>
		public Vector3 toolPosOffSet;
		public Vector3 toolRayPos;

		private Vector3 recordEurAngle;
		public Vector3 changeAngle;
		public Vector3 changeScale = Vector3.one;

		private Image dragParentImage;

		//默认挂载在拉伸UI的父对象上，确保它能被显示在最上方。
		private Transform recordParentTrans;

		// 直接在代码里面完成图片切换。
		// Switch This Texture to New Texture On This Drag Item.
		// 可以加载UI固定位置的Image资源,也可以加载Mask上图片。
		public bool useNewSprite;
		private Sprite recordSprite;
		public Sprite changeSprite;

		//无论是Perfume,还是Steam都需要显示一个进度条。
		public Image processBarImage;

		//任务完成报告的标记。
		private bool isCategoryFinished;

		public ParticleSystem targetParticleEffect;

		/// <summary>
		/// Distance from particleCamera at which the effect is placed, since ScreenToWorldPoint
		/// reads the z of a screen point as that distance.
		/// </summary>
		public float targetWorldPosZ;

		private Camera particleCamera;
		private Camera uiCamera;

		//action control.
		private bool startOperation;

		protected override void OnRegister()
		{
			base.OnRegister();

			recordScale = transform.localScale;
			recordPos = transform.localPosition;
			recordEurAngle = transform.localEulerAngles;

			recordParentTrans = transform.parent;

			recordSprite = GetComponent<Image>().sprite;

			// Needs objects tagged Camera_Particel and UICamera and one named Spa_ToolsDragParent
			// in the scene.
			particleCamera = GameObject.FindWithTag("Camera_Particel").GetComponent<Camera>();
			dragParentImage = GameObject.Find("Spa_ToolsDragParent").GetComponent<Image>();
			uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();

			//根据不同的Atlas分配不同的Particle.
			InitDragDatas();

			//设置进度条为0.
			SetProcessBarValue(0);
		}

		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;

			gameData.listNoseStripTrans.Remove(transform);

			base.OnUnRegister();
		}

		/// <summary>
		/// Sprays香水，Steams蒸汽
		/// 需要显示Particle效果和进度条,当进度条走完变满就完成了。
		/// </summary>
		void Update()
		{
			if (startOperation)
			{
				// Projects the tool tip to screen space through the UI camera, then back into the
				// particle camera's world at targetWorldPosZ, so the 3D effect lines up with the
				// 2D tool.
				Vector3 temp = uiCamera.WorldToScreenPoint(transform.TransformPoint(toolRayPos));
				temp.z = targetWorldPosZ;

				targetParticleEffect.transform.position = particleCamera.ScreenToWorldPoint(temp);

				if (!targetParticleEffect.isPlaying)
				{
					targetParticleEffect.Play();
					PlaySoundEffect(true);
				}

				switch (targetCategoryType)
				{
					case AssetCategoryType.Spa_Perfume:

						// Perfume fills at 0.4 per second while held, about 2.5 s in all. The
						// clamp lets the value reach exactly 1, so this equality check can end the
						// filling.
						if (GetProcessBarValue != 1)
						{
							float targetValue = GetProcessBarValue + Time.deltaTime * 0.4f;
							targetValue = Mathf.Clamp(targetValue, 0, 1);
							SetProcessBarValue(targetValue);
						}
						else if(!isCategoryFinished)
						{
							isCategoryFinished = true;
							spaCategoryOverSignal.Dispatch(targetCategoryType);
						}

						break;
					case AssetCategoryType.Spa_Steam:

						//弥漫着蒸汽的时候需要做一个射线检测，只有射线检测到时效果才延续。
						if (GetProcessBarValue != 1)
						{
							// Steam fills only while a ray through Camera.main hits the makeup
							// target's MeshCollider. The ray starts at a point 100 units above the
							// tool in its local space. At 0.3 per second, filling takes about 3.3
							// s on target.
							temp = new Vector3(0, 100, 0);
							Ray rayTemp = Camera.main.ScreenPointToRay(uiCamera.WorldToScreenPoint(transform.TransformPoint(temp)));

							MeshCollider meshCollider = makeupController.MakeupTargetTrans.GetComponent<MeshCollider>();
							RaycastHit hit;

							if (meshCollider.Raycast(rayTemp, out hit, Mathf.Infinity))
							{
								float targetValue = GetProcessBarValue + Time.deltaTime * 0.3f;
								targetValue = Mathf.Clamp(targetValue, 0, 1);
								SetProcessBarValue(targetValue);
							}
						}
						else if(!isCategoryFinished)
						{
							// Nothing in this class clears isCategoryFinished, so each tool
							// reports completion at most once.
							isCategoryFinished = true;

							//存在不需要弹出墨镜的情况。
							if(!gameData.listSpaOverCategory.Contains(targetCategoryType))
							{
								Debug.Log("steam");
								cleanMainPaintSignal.Dispatch(targetCategoryType, true);
							}

							spaCategoryOverSignal.Dispatch(targetCategoryType);
						}

						break;
					default: break;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			//将自己放到指定的父对象上去，这样才能跨父对象拖拽。
			SetDragToolParent(true);

			//拖拽哪个拉伸显示当前工具Sprite.
			HideTargetObjs(true);

			//是否有changeSprite的操作。
			ChangeSprite(true);

			//改变伸缩大小和坐标和角度。
			ChangeTransform(true, eventData.position);

			//Don't Perform On Tool.
			GetComponent<CanvasGroup>().blocksRaycasts = false;

			dressController.mCurCharacterController.MakeCharacterFaceToCamera();

			startOperation = true;
			// A small nonzero value shows the bar, because SetProcessBarValue activates it only
			// above 0. It also restarts progress, so filling must happen within one continuous
			// press.
			SetProcessBarValue(0.001f);
			//播放动作。
			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 5);
        }

        public void OnPointerUp(PointerEventData eventData)
		{
			//把自己挪回父对象。
			SetDragToolParent(false);
			
			//恢复该拉伸显示的Sprite.
			HideTargetObjs(false);

			//恢复Sprite切换。
			ChangeSprite(false);

			//Perform On Tool after on up.
			GetComponent<CanvasGroup>().blocksRaycasts = true;

			startOperation = false;
			// Resetting to 0 hides the bar, and any unfinished progress is lost.
			SetProcessBarValue(0);
			targetParticleEffect.Stop();

			PlaySoundEffect(false);

			//设置会伸缩缩放和坐标角度。
			ChangeTransform(false, recordPos);

			//喷完止动画。
			if(targetCategoryType == AssetCategoryType.Spa_Perfume)
				requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 9);
			
			// Perfume sends request 9 just before this; request 6 is sent for every tool on
			// release.
			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 6);

			// Runs after the bar and transform are reset, and acts only if Update has already
			// marked the category finished.
			ProcessCategoryOver();
		}

		public void OnBeginDrag(PointerEventData eventData){}

		public void OnDrag(PointerEventData eventData)
		{
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			// The second assignment shifts the pointer position by toolPosOffSet in the tool's
			// local space, so the scale and rotation set on press also apply to the offset.
			transform.position = transform.TransformPoint(toolPosOffSet);
		}

		public void OnEndDrag(PointerEventData eventData){}

		/// <summary>
		/// Init Different Tag To Initialize Different Particle On Tool.
		/// Particle Pointer Need Initialize Once.
		/// </summary>
		private void InitDragDatas()
		{
			// An effect assigned in the Inspector is kept. Otherwise perfume and steam look theirs
			// up by scene object name, and other categories keep whatever is assigned.
			switch(targetCategoryType)
			{
				case AssetCategoryType.Spa_Perfume:
					if(targetParticleEffect == null)
						targetParticleEffect = GameObject.Find("particle_spa_perfume").GetComponent<ParticleSystem>();
					break;
				case AssetCategoryType.Spa_Steam:
					if(targetParticleEffect == null)
						targetParticleEffect = GameObject.Find("particle_spa_steam").GetComponent<ParticleSystem>();
					break;
				default:break;
			}
		}

		private void HideTargetObjs(bool pStatus)
		{
			for(int i = 0;i < hideObjs.Length;i++)
			{
				hideObjs[i].SetActive(!pStatus);
			}
		}

		/// <summary>
		/// 设置Drag工具的父对象，完成跨父对象拖拽。
		/// </summary>
		private void SetDragToolParent(bool pStatus)
		{
			dragParentImage.enabled = pStatus;

			// SetParent keeps the world position, so the tool does not jump when it moves between
			// parents.
			Transform targetParent = pStatus ? dragParentImage.transform : recordParentTrans;
			transform.SetParent(targetParent);
		}

		private void SetProcessBarValue(float pValue)
		{
			//Do Start Show ProcessBar And When Get BackValue ProcessBar Hide.
			processBarImage.gameObject.SetActive(pValue > 0);

			processBarImage.fillAmount = pValue;
		}

		/// <summary>
		/// 通过UI的Image组件切换图片。
		/// </summary>
		/// <param name="pStatus"></param>
		private void ChangeSprite(bool pStatus)
		{
			if(!useNewSprite)
				return;

			GetComponent<Image>().sprite = pStatus ? changeSprite : recordSprite;
			GetComponent<Image>().SetNativeSize();
		}

		/// <summary>
		/// 改变Transform的相关参数实现伸缩，角度，缩放和坐标的改变。
		/// </summary>
		/// <param name="pStatus"></param>
		/// <param name="pPos"></param>
		private void ChangeTransform(bool pStatus, Vector3 pPos)
		{
			transform.localScale = pStatus ? changeScale : recordScale;
			transform.localEulerAngles = pStatus ? changeAngle : recordEurAngle;

			if(pStatus)
			{
				transform.position = uiCamera.ScreenToWorldPoint(pPos);
				transform.position = transform.TransformPoint(toolPosOffSet);
			}
			else
				transform.localPosition = recordPos;
		}


		private float GetProcessBarValue
		{
			get{
				// Reads 0 whenever the bar object is inactive, whatever fillAmount holds.
				return processBarImage.gameObject.activeSelf ? processBarImage.fillAmount : 0;
			}
		}

		/// <summary>
		/// 处理任务是否完成，弹出墨镜或者切换相应的分类选项。
		/// 只要拖拽工具放下就能判断。
		/// </summary>
		private void ProcessCategoryOver()
		{
			// Goes on only when the category is listed in listSpaOverCategory and this tool has
			// finished; otherwise a release does nothing more here.
			if(!gameData.listSpaOverCategory.Contains(targetCategoryType) || !isCategoryFinished)
				return;

			//任务完成时候需要弹出凝胶墨镜标志物。
			requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 2);

			//找到下一个拉伸，让分类按钮下一个按钮显示击中图片。
			if(targetCategoryType == AssetCategoryType.Spa_Perfume)
			{
				// Perfume hides its plate instead of selecting another category. Every other
				// category selects the next name from gameData, which updates the category buttons
				// through the by-name signal.
				showSpaPlateSignal.Dispatch(false, targetCategoryType);
			}
			else
				buttonSelectByNameSignal.Dispatch(gameData.GetNextSpaCategoryName(targetCategoryType));
		}

		/// <summary>
		/// 播放或停止喷香水和蒸汽的声音，音乐层静音时不播放。
		/// </summary>
		/// <param name="pStatus"></param>
		private void PlaySoundEffect(bool pStatus)
		{
			if (soundManager.IsLayerMuted(SoundLayer.Music))
				return;
			
			if(targetParticleEffect.GetComponent<AudioSource>() == null)
				return;
			
			if(pStatus)
			{
				targetParticleEffect.GetComponent<AudioSource>().Play();
			}
			else
				targetParticleEffect.GetComponent<AudioSource>().Stop();
		}
	}
}
