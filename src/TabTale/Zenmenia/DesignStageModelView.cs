/*
 * Holds one swappable model for a design category and replaces it when a matching item is
 * selected. On registering, it adds its starting model's name to listDesignStageData and listens
 * on curDanceItemSelectSignal. The first change in each category adds 80 to StageScore, capped at
 * 400. That change also dispatches checkDesignStageOverSignal, which the stage manager answers
 * with its next-button effect.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
    public class DesignStageModelView : GameView
    {
        [SerializeField]
        private DanceStep targetDanceStep;

        public GameObject targetModelObj;

        [SerializeField]
        private string selfCategoryName = string.Empty;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            // When no model is assigned, the first child is used.
            if (targetModelObj == null && transform.GetChild(0) != null)
            {
                targetModelObj = transform.GetChild(0).gameObject;
            }
            gameData.listDesignStageData.Add(targetModelObj.name);

            gameData.curDanceItemSelectSignal.AddListener(ProcessItemSelectEvent);
        }

        protected override void OnUnRegister()
        {
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessItemSelectEvent);

            targetModelObj = null;
            base.OnUnRegister();
        }

        private void ProcessItemSelectEvent(DanceStep pStep, string pName)
        {
            // Items for other steps, or names that do not contain this category name, are ignored.
            if (pStep != targetDanceStep || string.IsNullOrEmpty(pName) || !pName.Contains(selfCategoryName))
            {
                return;
            }

            // Selecting the model already shown does nothing. The comparison works because the
            // copy is renamed to pName below; otherwise Unity's "(Clone)" suffix would never
            // match.
            if (targetModelObj.name != pName)
            {
                GameObject.Destroy(targetModelObj);
                targetModelObj = Resources.Load("Show/" + pName, typeof(GameObject)) as GameObject;

                targetModelObj = GameObject.Instantiate(targetModelObj);
                targetModelObj.transform.SetParent(transform);
                targetModelObj.transform.name = pName;

                // listRecordDesignStage holds each category once, so only its first change scores.
                // Five categories at 80 reach the 400 cap, and a sixth would give 480, clamped
                // back to 400.
                if (!gameData.listRecordDesignStage.Contains(selfCategoryName))
                {
                    gameData.listRecordDesignStage.Add(selfCategoryName);

                    //分数改变
                    gameData.StageScore += 80;
                    gameData.StageScore = Mathf.Clamp(gameData.StageScore, 0, 400);

                    //检测第一场景是否播放完成
                    gameData.checkDesignStageOverSignal.Dispatch();
                }

                // Models whose name contains "music" keep their sound unless the music layer is
                // muted.
                if (targetModelObj.name.Contains("music"))
                {
                    AudioSource tAudioSource = targetModelObj.GetComponent<AudioSource>();
                    if (soundManager.IsLayerMuted(SoundLayer.Music))
                    {
                        // Cleared after Instantiate, when a clip set to play on awake has already
                        // started, so it is stopped too.
                        tAudioSource.playOnAwake = false;
                        tAudioSource.Stop();
                    }
                }
                // Releases assets nothing references any more, which can include those of the
                // destroyed model.
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
