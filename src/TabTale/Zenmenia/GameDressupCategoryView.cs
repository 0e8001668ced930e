/*
 * Drives one dressup category tab button. On registration it caches its Image and starting sprite,
 * then listens for a one-time init signal that assigns its category data and for a selection
 * signal. A click stores the category on the shared dress controller and dispatches a request to
 * build that category's item buttons. When a selection signal arrives, the tab swaps between
 * selectSprite and the starting sprite, and a newly selected tab turns the current character to
 * face the camera.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameDressupCategoryView : GameView
    {
        [Inject]
        public InitUICategoryButtonSignal initCategoryButtonSignal { set; get; }

        [Inject]
        public CocoUICategoryData selfCategoryData { set; get; }

        [Inject]
        public CreateUICategoryItemsSignal createUICategoryItemsSignal { set; get; }

        [Inject]
        public UICategoryButtonSelectSignal buttonSelectSignal { set; get; }

        [Inject]
        public GamePlayerDressController dressController { set; get; }

        [Inject]
        public SoundManager soundManager { set; get; }

        /// <summary>
        /// Sprite the Image had at registration, restored whenever this tab is deselected.
        /// </summary>
        private Sprite recordSprite;
        public Sprite selectSprite;
        private Image targetImage;

        /// <summary>
        /// Last applied selection state; a selection signal that gives the same result again
        /// changes nothing.
        /// </summary>
        private bool isSelect = false;

        protected override void OnRegister()
        {
            base.OnRegister();
            targetImage = transform.GetComponent<Image>();
            recordSprite = targetImage.sprite;
            initCategoryButtonSignal.AddListener(InitCategoryButton);
            buttonSelectSignal.AddListener(CategoryButtonSelectEvent);
        }

        /// <summary>
        /// Only the selection listener is removed here; the init listener removes itself inside
        /// InitCategoryButton after its first call.
        /// </summary>
        protected override void OnUnRegister()
        {
            buttonSelectSignal.RemoveListener(CategoryButtonSelectEvent);
            base.OnUnRegister();
        }

        [Inject]
        public GameData gameData { set; get; }

        public void OnClick()
        {
            // While the ad popup flag is set, category clicks are ignored. Clicking "Dressup_Ring"
            // sets that flag itself, so later category clicks are dropped until other code clears
            // it.
            if (gameData.isADPopupOpen)
                return;

            if (selfCategoryData.categoryName == "Dressup_Ring")
                gameData.isADPopupOpen = true;

            soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);

            // The item buttons read dressController.currentCategory when they play the dress
            // animation and record changed categories.
            dressController.currentCategory = selfCategoryData.categoryName;
            createUICategoryItemsSignal.Dispatch(selfCategoryData);            
        }

        private void InitCategoryButton(CocoUICategoryData pTargetData)
        {
            // Replaces the injected data; the listener is removed right after, so only the first
            // init dispatch after registration takes effect.
            selfCategoryData = pTargetData;
            initCategoryButtonSignal.RemoveListener(InitCategoryButton);
        }

        private void CategoryButtonSelectEvent(CocoUICategoryData pTargetData)
        {
            // Tabs are matched by categoryName, so two tabs with the same name would both show as
            // selected.
            bool selected = pTargetData.categoryName == selfCategoryData.categoryName;

            if (selected == isSelect)
                return;

            isSelect = selected;
            targetImage.sprite = selected ? selectSprite : recordSprite;

            // Facing is requested only for the newly selected tab, and only when a character
            // controller exists.
            if (selected && dressController.mCurCharacterController != null)
            {
                dressController.mCurCharacterController.MakeCharacterFaceToCamera(null, null);
            }
        }
    }
}
