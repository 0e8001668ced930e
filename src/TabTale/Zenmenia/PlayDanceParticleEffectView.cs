/*
 * Plays a particle effect, with optional sound, for workTime seconds when the item of the same
 * name is selected, and can tie the effect to a followed object. ProcessDanceItemSelectEvent
 * records and scores the use, lets InitFollowParent find the target by name, starts the effect and
 * schedules StopPlayEffect. With isFollowPos set, Update places the effect over the target each
 * frame. Without it, the effect is reparented under the target and returned to its original parent
 * when it stops or unregisters. Pause signals pause or resume the child audio.
 */
using UnityEngine;
using strange.extensions.mediation.impl;


namespace TabTale.Zenmenia
{
    public class PlayDanceParticleEffectView : GameView
    {
        [SerializeField]
        private DanceStep targetDanceStep;

        /// <summary>
        /// Kept per instance, so each effect blocks only its own restart until StopPlayEffect runs.
        /// </summary>
        private bool isPlaying;

        private ParticleSystem particles;

        [SerializeField]
        private string targetFollowName = string.Empty;
        public bool isFollowPlayer;
        public GameObject followParent;

        public bool isFollowPos = true;

        /// <summary>
        /// The parent at registration, restored after a reparented effect stops or when the view
        /// unregisters.
        /// </summary>
        private Transform recordParent;

        public Vector3 offSetPos;

        /// <summary>
        /// Points for later uses and for the first use of this name: the first selection adds 40
        /// and later ones add 0.
        /// </summary>
        private int addScorePlayed = 0;

        public float workTime = 5f;

        private int addScoreNotPlayed = 40;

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

            particles = GetComponentInChildren<ParticleSystem>();
            recordParent = transform.parent;

            gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);

            InitFollowParent();
        }

        protected override void OnUnRegister()
        {
            // Cancels a pending StopPlayEffect so it cannot run after unregistering.
            CancelInvoke();
            transform.SetParent(recordParent);

            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);
            base.OnUnRegister();
        }

        private void Update()
        {
            if (!isPlaying || !isFollowPlayer || followParent == null)
            {
                return;
            }

            if (isFollowPos)
            {
                // Tracks only the target's x and z, because y is zeroed before offSetPos is added.
                // A target at (3, 1.5, 2) with offset (0, 0.1, 0) puts the effect at (3, 0.1, 2).
                Vector3 tResultPos = followParent.transform.position;
                tResultPos.y = 0;
                tResultPos += offSetPos;
                transform.position = tResultPos;
            }
        }

        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (!gameData.canPlayDanceEffect)
            {
                return;
            }

            // Only an exact name match is required, and there is no mute check before recording.
            if (pStep != targetDanceStep || string.IsNullOrEmpty(pName) || transform.name != pName)
            {
                return;
            }

            if (isPlaying)
            {
                return;
            }

            if (!gameData.isPlayingRecord)
            {
                string tRecordName = gameData.curTimeIndex.ToString() + "," + pName + ";";
                gameData.curRecordVideoData.danceEffectData += tRecordName;

                // Checked before the add, so the first use scores addScoreNotPlayed and repeats
                // score addScorePlayed; the list is shared with the audio effects.
                bool tIsShowEffectBefore = gameData.listRecordDanceEffect.Contains(transform.name);
                gameData.listRecordDanceEffect.Add(transform.name);

                //修改分数
                int tScore = tIsShowEffectBefore ? addScorePlayed : addScoreNotPlayed;
                gameData.EffectsScore += tScore;

				// At ShowTeachStep 1 the use is reported, and the step is then raised so the play
				// manager's tip condition no longer holds.
				if (recordStateModel.ShowTeachStep == 1)
				{
					pluginManager.ShowSceneProcessFlurry("Use_Special_Effect", true);
				}

				recordStateModel.ShowTeachStep += 1;
            }

            //播放效果
            InitFollowParent();
            // The follow target is looked up again before each play, so a target that only appears
            // later is still picked up.
            StartPlayEffect();

            Invoke("StopPlayEffect", workTime);
        }

        private void StartPlayEffect()
        {
           isPlaying = true;

            // Play(true) also starts child particle systems. Muted music skips only the sound
            // below, never the particles.
            particles.Play(true);

            if (soundManager.IsLayerMuted (SoundLayer.Music)) {
                return;
            }
                
            AudioSource tAudioSource = transform.GetComponentInChildren<AudioSource>();
            if (tAudioSource == null)
            {
                return;
            }
            else
            {
                tAudioSource.Play();
            }
        }


        private void StopPlayEffect()
        {
            isPlaying = false;
            // Stops child systems too, and a reparented effect goes back to its original parent.
            particles.Stop(true);

            if (isFollowPlayer && !isFollowPos)
            {
                transform.SetParent(recordParent);
            }
        }

        private void InitFollowParent()
        {
            if (isFollowPlayer && !string.IsNullOrEmpty(targetFollowName))
            {
                // GameObject.Find returns only active objects, and its result replaces any
                // followParent set in the inspector.
                followParent = GameObject.Find(targetFollowName);
            }

            // In parented mode the effect moves with the target, sitting at offSetPos in the
            // target's local space.
            if (!isFollowPos && followParent != null)
            {
                transform.SetParent(followParent.transform);
                transform.localPosition = offSetPos;
            }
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
