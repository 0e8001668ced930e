/*
 * Runs one spa category button. Clicking it broadcasts its category data; every listening button
 * compares that category name with its own and shows either its original or its selected sprite.
 * Selecting a category also plays a click sound, turns the current character toward the camera if
 * there is one, and shows the plate for the category's first asset type. Selection can also be
 * driven by name alone, which GameSpaDragItemView uses to move to the next category.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Spa部分按钮分类的最终脚本。
    /// Put On Texture Animator Picker Button Gameobject.脚本需要放在带有Image组件Button对象上。
    /// </summary>
    public class GameSpaCategoryView : GameView , IPointerClickHandler
    {
        /// <summary>
        /// Init Button By This Signal.
        /// </summary>
        [Inject]
        public InitUICategoryButtonSignal initUICategoryButtonSignal { get; set; }

        /// <summary>
        /// Self Category Name.
        /// Get Be Dispatched By This Signal.
        /// </summary>
        [Inject]
        public CocoUICategoryData selfCategoryData { get; set; }

        /// <summary>
        /// If This Method Be Called Will Check This Button To Change Image.
        /// </summary>
        [Inject]
        public UICategoryButtonSelectSignal buttonSelectSignal { get; set; }

        /// <summary>
        /// If This Method Be Called Will Check This Button To Change Image.
        /// </summary>
        [Inject]
        public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal { get; set; }

        [Inject]
        public ShowOrHideSpaPlateSignal showOrHidePlateSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        /// <summary>
        /// The sprite the button had at registration, restored whenever it is deselected.
        /// </summary>
        private Sprite recordSprite;
        public Sprite selectSprite;

        private Image targetImage;

        /// <summary>
        /// Starts false, so a first name that does not match this button changes nothing.
        /// </summary>
        private bool isSelect = false;

        //在View注册到Signal的时候调用这个方法。
        protected override void OnRegister()
        {
            base.OnRegister();

            targetImage = GetComponent<Image>();
            recordSprite = targetImage.sprite;

            initUICategoryButtonSignal.AddListener(InitCategoryButton);
            buttonSelectSignal.AddListener(CategoryButtonSelectEvent);
            buttonSelectByNameSignal.AddListener(CategoryButtonSelectByNameEvent);
        }

        //在View从Signal上取消注册的时候调用这个方法。
        protected override void OnUnRegister()
        {
            initUICategoryButtonSignal.RemoveListener(InitCategoryButton);
            buttonSelectSignal.RemoveListener(CategoryButtonSelectEvent);
            buttonSelectByNameSignal.RemoveListener(CategoryButtonSelectByNameEvent);
          
            base.OnUnRegister();
        }

        /// <summary>
        /// Takes the first data dispatched on the init signal in place of the injected data, then
        /// unsubscribes so later init dispatches leave this button alone.
        /// </summary>
        private void InitCategoryButton(CocoUICategoryData pTargetData)
        {
           

            selfCategoryData = pTargetData;

            initUICategoryButtonSignal.RemoveListener(InitCategoryButton);
        }

        /// <summary>
        /// 响应点击按钮。
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            //把这个按钮的数据发到总数据里面去。
            buttonSelectSignal.Dispatch(selfCategoryData);
        }

        /// <summary>
        /// 单纯用来接收总数据的。
        /// 每次总数据发生变化的时候都会调用这个方法。
        /// </summary>
        /// <param name="pTargetData"></param>
        private void CategoryButtonSelectEvent(CocoUICategoryData pTargetData)
        {
            CategoryButtonSelectByNameEvent(pTargetData.categoryName);
        }

        private void CategoryButtonSelectByNameEvent(string pTargetCategoryName)
        {
            // Buttons are compared by categoryName only.
            bool isSelected = pTargetCategoryName == selfCategoryData.categoryName;

            //状态没有变化就返回，减少不必要的计算方法。
            if (isSelected == isSelect)
            {
                return;
            }

            //我缓存我的选中状态。
            isSelect = isSelected;

            //通过选中状态设置图片。
            targetImage.sprite = isSelect ? selectSprite : recordSprite;

            //被选中后需要做的相关动作。
            if (isSelect)
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main);

                // The character controller may be null here; then only the sprite, sound and plate
                // change.
                if (dressController.mCurCharacterController != null)
                {
                    dressController.mCurCharacterController.MakeCharacterFaceToCamera();
                }

                // Uses the first entry of assetCategoryTypes, so that list must not be empty.
                showOrHidePlateSignal.Dispatch(true, selfCategoryData.assetCategoryTypes[0]);
            }
        }
    }
}
