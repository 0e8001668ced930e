/*
 * Plays a dance item's sound when that exact item is selected, records the use for replay and
 * scores its first use. ProcessDanceItemSelectEvent runs a chain of guards, plays the child
 * AudioSource, and schedules StopEffect after the clip's length. isPlaying is static, so every
 * instance shares it: while any one of these sounds plays, the others refuse to start. Pause
 * signals pause or resume the child audio.
 */
using UnityEngine;
using strange.extensions.mediation.impl;


namespace TabTale.Zenmenia
{
    public class PlayDanceAudioEffectView : GameView
    {
        [SerializeField]
        private DanceStep targetDanceStep;

        private AudioSource audioSource;
        /// <summary>
        /// Shared by all instances, and OnRegister or OnUnRegister of any instance resets it to
        /// false for all of them.
        /// </summary>
        new static bool isPlaying;

        private string selfCategoryName = string.Empty;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel{ get; set; }

		[Inject]
		public GamePluginManager pluginManager{ get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);

            // The category is the name up to its last underscore, so "X_2" gives "X".
            int tIndex = transform.name.LastIndexOf("_");
            selfCategoryName = transform.name.Substring(0, tIndex);

            audioSource = GetComponentInChildren<AudioSource>();

            isPlaying = false;
        }

        protected override void OnUnRegister()
        {
            isPlaying = false;
            CancelInvoke();
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);
            base.OnUnRegister();
        }

        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            // A disabled effect flag, muted music or a non-matching item each return before
            // anything is recorded or scored.
            if (!gameData.canPlayDanceEffect)
            {
                return;
            }

            //音乐声音是否关闭
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            if (pStep != targetDanceStep || string.IsNullOrEmpty(pName) || !pName.Contains(selfCategoryName))
            {
                return;
            }

            // Only the object whose name equals the selected item responds.
            if (pName != transform.name)
            {
                return;
            }

            if (audioSource == null)
            {
                return;
            }

            // The object three levels up must be active.
            if (!transform.parent.parent.parent.gameObject.activeSelf)
            {
                return;
            }

            if (isPlaying)
            {
                return;
            }

            isPlaying = true;

            // While a recording is replayed, the sound still plays but nothing is appended or
            // scored. Otherwise a "time,name;" entry is added, so index 12 and item X_2 give
            // "12,X_2;".
            if (!gameData.isPlayingRecord)
            {
                string tRecordName = gameData.curTimeIndex.ToString() + "," + pName + ";";
                gameData.curRecordVideoData.danceEffectData += tRecordName;

                // This list is keyed by object name and shared with the particle effects, so each
                // name earns its 40 points once.
                if (!gameData.listRecordDanceEffect.Contains(transform.name))
                {
                    //记录正在使用的途径
                    gameData.listRecordDanceEffect.Add(transform.name);

                    //分数改变
                    gameData.EffectsScore += 40;

					// ShowTeachStep 1 is the value at which the play manager shows its tip. The
					// first scored use reports the event and raises the step past 1.
					if (recordStateModel.ShowTeachStep == 1)
					{
						pluginManager.ShowSceneProcessFlurry("Use_Special_Effect", true);
					}

					recordStateModel.ShowTeachStep += 1;
                }
            }
            audioSource.Play();

            // isPlaying is cleared after the clip's length; OnUnRegister cancels this pending call
            // and resets the flag itself.
            Invoke("StopEffect", audioSource.clip.length);
        }

        private void StopEffect()
        {
            isPlaying = false;
        }

        /// <summary>
        /// 接收游戏暂停/开始的Signal
        /// </summary>
        /// <param name="pIsPause"></param>
        private void PauseGameSignalEvent(bool pIsPause)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            // The source is looked up again on each signal; without a child AudioSource the signal
            // is ignored.
            AudioSource tAudioSource = transform.GetComponentInChildren<AudioSource>();
            if (tAudioSource == null)
            {
                return;
            }
            if (pIsPause)
            {
                tAudioSource.Pause();
            }
            else  
            {
                tAudioSource.UnPause();
            }
        }
    }
}
