/*
 * Shows or hides one effect object when a dance item is selected, hiding it by scaling it to zero
 * and showing it by scaling it to one. OnRegister subscribes ProcessDanceItemSelectEvent to the
 * selection signal and derives the object's category from its own name. Each selection in that
 * category either hides this object, because a sibling was picked, or shows it. While recording, a
 * shown effect adds to the effects score and to the recorded video data. Update keeps a shown
 * follower on the ground plane under a named scene object.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class PlayDanceShadowEffectView : GameView
    {
        [SerializeField]
        private DanceStep targetDanceStep;
        [SerializeField]
        private string targetFollowName = string.Empty;
        [SerializeField]
        private float workTime = 8;

        public bool isFollowPlayer;
        public GameObject followParent;
        public Vector3 offSetPos;
        private string selfCategoryName = string.Empty;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);

            // Starts hidden; only a matching selection event scales it back up.
            transform.localScale = Vector3.zero;
            // The category is the name before the last underscore, so "Shadow_2" gives "Shadow". A
            // name with no underscore makes LastIndexOf return -1, and Substring then throws.
            int strIndex = transform.name.LastIndexOf("_");
            selfCategoryName = transform.name.Substring(0, strIndex);
        }

        protected override void OnUnRegister()
        {
            // CancelInvoke stops any pending Invoke calls on this behaviour before the listener is
            // removed.
            CancelInvoke();
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            followParent = null;
            transform.localScale = Vector3.zero;
            base.OnUnRegister();
        }

        void Update()
        {
            // Nothing moves until a selection has found the follow target, and only for objects
            // flagged to follow.
            if (!isFollowPlayer || followParent == null)
                return;

            Vector3 tempPos = followParent.transform.position;
            // The target's height is dropped, so the effect's final y is offSetPos.y alone while x
            // and z track the target.
            tempPos.y = 0;
            tempPos += offSetPos;

            transform.position = tempPos;

        }

        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (!gameData.canPlayDanceEffect)
                return;

            // Events for another dance step or another category return before any state changes,
            // so they neither hide nor show this object.
            if (pStep != targetDanceStep || string.IsNullOrEmpty(pName) || !pName.Contains(selfCategoryName))
            {
                return;
            }

            // A sibling in the same category was picked, so this one is hidden.
            if (pName != transform.name)
            {
                transform.localScale = Vector3.zero;
                // Example: with this object named "Shadow_1", a pick of "Shadow_12" contains that
                // name and is appended to the record. A pick of "Shadow_3" is not.
                if (!gameData.isPlayingRecord && pName.Contains(transform.name))
                {
                    // Record entries use the form "timeIndex,name;" and are concatenated onto the
                    // running string.
                    string actionEvent = gameData.curTimeIndex.ToString() + "," + pName + ";";
                    gameData.curRecordVideoData.danceEffectData += actionEvent;
                }
                return;
            }

            // During playback nothing is scored or re-recorded; the effect is only shown.
            if (!gameData.isPlayingRecord)
            {
                // The list makes the 40-point bonus count once per effect name, however often that
                // effect is re-selected.
                if (!gameData.listRecordDanceEffect.Contains(transform.name))
                {
                    gameData.EffectsScore += 40;
                    gameData.listRecordDanceEffect.Add(transform.name);
                   // The analytics event fires only when the teaching step is 1 before the
                   // increment below.
                   if(recordStateModel.ShowTeachStep == 1)
                        pluginManager.ShowSceneProcessFlurry("Use_Special_Effect", true);

                    recordStateModel.ShowTeachStep += 1;
                }

                string actionEventOk = gameData.curTimeIndex.ToString() + "," + pName + ";";
                gameData.curRecordVideoData.danceEffectData += actionEventOk;
            }

            InitFollowParent();
        }

        /// <summary>
        /// The effect becomes visible only if a follow parent exists. That parent is either looked
        /// up by name on each selection or already assigned. Otherwise the object stays at zero
        /// scale.
        /// </summary>
        private void InitFollowParent()
        {
            if (isFollowPlayer && !string.IsNullOrEmpty(targetFollowName))
                followParent = GameObject.Find(targetFollowName);
            if (followParent != null)
                transform.localScale = Vector3.one;
        }

        private void StopEffect()
        {
            transform.localScale = Vector3.zero;
        }
    }
}
