/*
 * Shows a gift popup when GameRequestGiftSignal fires with a scene id and records that scene as
 * rewarded. ShowGift plays a sound, adds the UIPrefabs/Gift modal, moves the inner gift node to
 * StarPrefab's x and y, appends the id to gameData.sceneIdList and adds one star.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Signal carrying the GameSceneId whose gift should be shown.
    /// </summary>
    public class  GameRequestGiftSignal : Signal<GameSceneId>
    {
    }

    public class GameShowGift:GameView
    {
        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject] 
        public GameData gameData { get; set;}

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        public GameObject StarPrefab;
        private GameObject gift;
        
        protected override void OnRegister()
        {
            base.OnRegister();
            gameRequestGiftSignal.AddListener(ShowGift);
        }

        protected override void OnUnRegister()
        {
            gameRequestGiftSignal.RemoveListener(ShowGift);
            gift = null;
            StarPrefab = null;

            base.OnUnRegister();
        }

        private void ShowGift(GameSceneId sceneID)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.GiftDown, SoundLayer.Main);
            var modalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/Gift",IModalMaskType.NonMasked) , true , false);
            Debug.Log(modalHandle.Parent.transform.Find("Gift(Clone)").name + " " + StarPrefab.transform.localPosition);
            // Requires the modal's parent to hold the instantiated Gift(Clone) with nested
            // Gift/Gift children; z is forced to 0.
            modalHandle.Parent.transform.Find("Gift(Clone)/Gift/Gift").localPosition = new Vector3(StarPrefab.transform.localPosition.x, StarPrefab.transform.localPosition.y, 0);
            gameData.sceneIdList.Add(sceneID);
            // Each call adds one star and one list entry, even for an id already in the list.
            recordStateModel.currentStar++;
        }
    }
}
