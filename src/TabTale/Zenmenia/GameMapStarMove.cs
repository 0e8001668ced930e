/*
 * Animates one reward star flying to the map's star counter and records its arrival. After 0.2 s
 * it moves under targetPos's parent, then slides there while shrinking to a fifth of its size over
 * 0.8 s. It then adds one to gameData.lastStarCount, logs theatre progress analytics when the
 * UltimateDance bundle is not owned, dispatches MapStarFlyFinishSignal and destroys itself.
 * targetPos is assigned by GameMapStarView before Start runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameMapStarMove : GameView
    {
        [Inject]
        public MapStarFlyFinishSignal starFinish { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }
        
        [Inject]
        public GameData gameData { get; set; }
        
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }
        
        
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
      
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        
        public Transform targetPos;
        public GameSceneId sceneId;
        private string pId;
        private bool mIsUnlocked = false;
        void Start()
        {
            StartCoroutine(FlyStar());
        }
        private IEnumerator FlyStar()
        {
            yield return new WaitForSeconds(0.2f);
            soundManager.PlaySound(CustomSoundMapping.Map.ClickStarFlyToMapButton, SoundLayer.Main);
            // Reparenting puts the star in the same space as targetPos, so targetPos.localPosition
            // is a valid tween goal.
            gameObject.transform.parent = targetPos.parent;
            LeanTween.moveLocal(gameObject, targetPos.localPosition, 0.8f);
            LeanTween.scale(gameObject, Vector3.one * 0.2f, 0.8f);
            // Waits for the same 0.8 s as the tweens, so the count changes only once the star has
            // landed.
            yield return new WaitForSeconds(0.8f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);
            gameData.lastStarCount++;
            pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
            mIsUnlocked = inventoryStateModel.HasItem(pId);
            // Progress is logged only while the theatre is not owned and the count has not passed
            // maxStar. With maxStar 3, counts 1 to 3 log "1/3" to "3/3" and the last also logs
            // Theather_Unlocked; a count of 4 logs nothing.
            if(!mIsUnlocked && gameData.lastStarCount <= recordStateModel.maxStar)
            {
                pluginManager.LogEvent("Theather_Progress_Bar","Progress",gameData.lastStarCount.ToString() + "/" + recordStateModel.maxStar.ToString());
                Debug.Log("Theather_Progress_Bar Progress " + gameData.lastStarCount.ToString() + "/" + recordStateModel.maxStar.ToString());
                            
                if(gameData.lastStarCount ==recordStateModel.maxStar)
                    pluginManager.LogEvent("Theather_Unlocked");
            }
            // The finish signal goes out before the object is destroyed at the end of this frame.
            starFinish.Dispatch();
            Destroy(gameObject);
        }
	}
	
    /// <summary>
    /// Finish signal with no payload, sent once per star that lands.
    /// </summary>
    public class MapStarFlyFinishSignal : Signal{}
}
