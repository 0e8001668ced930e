/*
 * Popup view whose content depends on the inspector-set targetDanceStep, chosen once in InitUIs at
 * registration. Start shows star progress. Finished loads the recorded screenshot, flashes, and
 * flies it to the top-left corner. ShowFinalScore counts up total and fans scores, fills one bar
 * per category, and awards one to five stars. ViewVideo shows a random curtain preview cropped to
 * fill its frame, plus fake voting numbers. Button names arrive on a shared signal, and
 * OnUnRegister destroys the sprite and texture made for the screenshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class ShowFinalUIPopupViw : GameView
    {
        public DanceStep targetDanceStep;
        public GameObject videoCaptureImage, videoCaptureFlyImage, topLeftParent, scoreTextParent, tipShieldParent, tipHandEffect;
        public ParticleSystem flashParticle;
        public GameObject[] yellowStars;
        public Text titleText, needStarText, votingFansText;
        public Image percentFillImage;
        public RawImage previewVideoImage;
        /// <summary>
        /// totalScore and fansScore are set in StartProcessScore. The count-up tweens start from 0
        /// and run to these values.
        /// </summary>
        private int totalScore;
        private int fansScore;
        /// <summary>
        /// Created from the loaded screenshot, this sprite is destroyed together with its texture
        /// in OnUnRegister.
        /// </summary>
        private Sprite mCaptureSprite;

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        /// <summary>
        /// These are found by child name under scoreTextParent during ShowFinalScore. The tween
        /// callbacks below assume they are set.
        /// </summary>
        Text totalScoreText, fansScoreText;
        Image stageScoreImage, danceScoreImage, effectScoreImage, dressScoreImage, makeupScoreImage, hairSalonScoreImage;

        protected override void OnRegister()
        {
            base.OnRegister();
            nameButtonSignal.AddListener(ProcessNameButtonClicks);
            InitUIs();
        }

        protected override void OnUnRegister()
        {
            videoCaptureImage = null;
            videoCaptureFlyImage = null;
            topLeftParent = null;
            flashParticle = null;
            for (int i = 0; i < yellowStars.Length; i++)
            {
                yellowStars[i] = null;
            }
            yellowStars = null;
            scoreTextParent = null;
            // The sprite exists only after the Finished step loaded a screenshot. Destroying the
            // sprite does not destroy its texture, so both are released.
            if (mCaptureSprite != null)
            {
                Destroy(mCaptureSprite.texture);
                Destroy(mCaptureSprite);
            }
            gameData.curRandomVideoData = null;
            nameButtonSignal.RemoveListener(ProcessNameButtonClicks);
            base.OnUnRegister();
        }


        private void ProcessStarPercentValue(float pPercent)
        {

        }

        private void InitUIs()
        {
            switch (targetDanceStep)
            {
                case DanceStep.Start:
                    needStarText.text = gameData.lastStarCount.ToString() + "/" + recordStateModel.maxStar.ToString();
                    // The float casts avoid integer division. Example: 3 of 10 stars shows "3/10"
                    // and fills 0.3, where int division would give 0.
                    percentFillImage.fillAmount = (float)gameData.lastStarCount / (float)recordStateModel.maxStar;
                    break;

                case DanceStep.Finished:
                    StartCoroutine(StartProcessCaptureUI());
                    break;

                case DanceStep.ShowFinalScore:

                    {
                        // The show counts as the first only when showTimes is exactly 2.
                        bool isFirst = recordStateModel.showTimes == 2;
                        pluginManager.ShowSceneProcessFlurry("Completed_Show", isFirst);

                    }
                    titleText.text = string.Empty;
                    // The six category scores are added to the persistent fans value each time
                    // this step is shown.
                    recordStateModel.fansValue += gameData.StageScore + gameData.DanceScore + gameData.EffectsScore + gameData.DressUpScore + gameData.MakeUpScore + gameData.HairSalonScore;

                    // The texts first show the fields' current values. StartProcessScore runs at
                    // once up to its first wait, computes the totals, and then tweens the texts
                    // from 0.
                    totalScoreText = scoreTextParent.transform.FindChild("Total_Score").GetComponent<Text>();
                    totalScoreText.text = totalScore.ToString();
                    fansScoreText = scoreTextParent.transform.FindChild("Fans_Score").GetComponent<Text>();
                    fansScoreText.text = fansScore.ToString();
                    StartCoroutine(StartProcessScore());
                    StartCoroutine(StartProcessSingleScores());
                    break;

                case DanceStep.ViewVideo:
                    // The integer Range excludes its max, so fans run from 2000 to 5900 and the
                    // curtain index from 1 to 5.
                    votingFansText.text = UnityEngine.Random.Range(2000, 5901).ToString();
                    gameData.curRandomVideoIndex = UnityEngine.Random.Range(1, 6);


                    // Loads one of the resources "curtain_01" to "curtain_05" by that index.
                    Texture newTexture = Resources.Load("curtain_0" + gameData.curRandomVideoIndex.ToString(), typeof(Texture)) as Texture;

                    previewVideoImage.texture = newTexture;
                    RectTransform rectTransform = previewVideoImage.GetComponent<RectTransform>();


                    // Compares height-to-width ratios to decide which axis to crop so the texture
                    // fills the frame. Example: a 1000x1000 texture in a 400x200 frame is higher,
                    // scales to 400 tall, gets uv height 200/400 = 0.5 and y 0.25, and so shows
                    // the middle half.
                    bool isHighRate = (float)newTexture.height / (float)newTexture.width > rectTransform.GetHeight() / rectTransform.GetWidth();
                    Rect tempRect = previewVideoImage.GetComponent<RawImage>().uvRect;
                    if (isHighRate)
                    {
                        float scaledHeight = rectTransform.GetWidth() / newTexture.width * newTexture.height;
                        tempRect.height = rectTransform.GetHeight() / scaledHeight;
                        tempRect.y = Mathf.Abs(1 - tempRect.height) / 2;
                    }
                    else
                    {
                        // This branch is the mirror case. The texture is wider than the frame, so
                        // the width is cropped and centred instead.
                        float scaledWidth = rectTransform.GetHeight() / newTexture.height * newTexture.width;
                        tempRect.width = rectTransform.GetWidth() / scaledWidth;
                        tempRect.x = Mathf.Abs(1 - tempRect.width) / 2;

                    }
                    previewVideoImage.GetComponent<RawImage>().uvRect = tempRect;

                    // The hand tip appears only when ShowVideoTotalNum is 1, as checked in
                    // EnableTeachTip.
                    EnableTeachTip(true);
                    break;
            }
        }

        IEnumerator StartProcessCaptureUI()
        {
            string url = FilesPathManager.GetCapturedVideoScreenShootImagePath(gameData.curRecordVideoIndex).Replace("file:///", "file://");

            Texture2D tempTexture2D = null;

            WWW www = new WWW(url);
            // Polls each frame until the load finishes or reports an error. On error the request
            // is disposed and the coroutine ends, so no flash or fly-in happens.
            while (www.progress < 1.0f && string.IsNullOrEmpty(www.error))
            {
                yield return new WaitForEndOfFrame();
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                yield break;
            }

            Texture2D tempWWWTexture = www.texture;
            // The pixels are copied into a new texture with trilinear filtering and clamped
            // wrapping. The downloaded texture is then destroyed, and Apply uploads the copy.
            tempTexture2D = new Texture2D(tempWWWTexture.width, tempWWWTexture.height);
            tempTexture2D.filterMode = FilterMode.Trilinear;
            tempTexture2D.wrapMode = TextureWrapMode.Clamp;
            tempTexture2D.SetPixels(tempWWWTexture.GetPixels());
            Destroy(tempWWWTexture);
            www.Dispose();
            www = null;

            tempTexture2D.Apply();

            flashParticle.gameObject.SetActive(true);
            flashParticle.Play();
            yield return new WaitForSeconds(0.1f);

            RectTransform capImage = videoCaptureImage.GetComponent<RectTransform>();

            RectTransform transCapImage = videoCaptureFlyImage.GetComponent<RectTransform>();
            Image realCapImage = videoCaptureFlyImage.GetComponent<Image>();
            // The sprite covers the whole texture with its pivot at the bottom-left corner, and it
            // is kept for cleanup.
            realCapImage.sprite = mCaptureSprite = Sprite.Create(tempTexture2D, new Rect(0, 0, tempTexture2D.width, tempTexture2D.height), Vector2.zero);

            // The fly image starts over the capture image at 96x57.6. Over 0.6 seconds it moves to
            // the top-left anchor and grows to 200x120, keeping the same 5:3 shape.
            transCapImage.position = capImage.position;
            transCapImage.sizeDelta = new Vector2(96, 57.6f);

            LeanTween.move(transCapImage, topLeftParent.transform.position, 0.6f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.size(transCapImage, new Vector2(200f, 120f), 0.6f).setEase(LeanTweenType.easeInOutSine);
            // The flash stays active until the fly-in ends.
            yield return new WaitForSeconds(0.6f);
            flashParticle.gameObject.SetActive(false);
        }

        IEnumerator StartProcessScore()
        {
            // Fans score always equals the sum of the six categories. Each category and the total
            // is reported to analytics first.
            totalScore = gameData.StageScore + gameData.DanceScore + gameData.EffectsScore + gameData.DressUpScore + gameData.MakeUpScore + gameData.HairSalonScore;
            fansScore = totalScore;
            pluginManager.ShowTheatherResultFlurry("Stage", gameData.StageScore.ToString());
            pluginManager.ShowTheatherResultFlurry("Dance", gameData.DanceScore.ToString());
            pluginManager.ShowTheatherResultFlurry("Effects", gameData.EffectsScore.ToString());
            pluginManager.ShowTheatherResultFlurry("DressUp", gameData.DressUpScore.ToString());
            pluginManager.ShowTheatherResultFlurry("MakeUp", gameData.MakeUpScore.ToString());
            pluginManager.ShowTheatherResultFlurry("Hair", gameData.HairSalonScore.ToString());

            pluginManager.ShowTheatherResultFlurry("Total", totalScore.ToString());
            // The 0.3 second wait matches the delay in StartProcessSingleScores, so all bars start
            // together.
            yield return new WaitForSeconds(0.3f);

            // Both counters tween from 0 over one second, and the wait below lets them finish
            // before stars appear.
            LeanTween.value(gameObject, 0f, totalScore, 1.0f).setOnUpdate(ProcessAddTotalScore);
            LeanTween.value(gameObject, 0f, fansScore, 1.0f).setOnUpdate(ProcessAddFansScore);
            soundManager.PlaySound(CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
            yield return new WaitForSeconds(1);

            // Thresholds: under 600 gives 1 star, under 1000 gives 2, under 1900 gives 3, and
            // under 2800 gives 4. Anything else gives 5. Example: 1500 gives 3 stars with the
            // good-show title, while both 1 and 2 stars use the do-better text.
            int yellowStarCount = 0;
            if (totalScore < 600)
            {
                yellowStarCount = 1;
                titleText.text = GameLocalization.Get("txt_theate_do_better");
            }
            else if (totalScore < 1000)
            {
                yellowStarCount = 2;
                titleText.text = GameLocalization.Get("txt_theate_do_better");
            }
            else if (totalScore < 1900)
            {
                yellowStarCount = 3;
                titleText.text = GameLocalization.Get("txt_theate_good_show");
            }
            else if (totalScore < 2800)
            {
                yellowStarCount = 4;
                titleText.text = GameLocalization.Get("txt_theate_awesome_show");
            }
            else
            {
                yellowStarCount = 5;
                titleText.text = GameLocalization.Get("txt_theate_perfect_show");
            }
            // The title is hidden here and pops in only after every star has appeared.
            titleText.transform.localScale = Vector3.zero;
            // The phone message is set only after the second show. Up to 3 stars gives the
            // not-perfect result, and 4 or 5 gives the good one.
            if (recordStateModel.showTimes > 2)
                gameData.curMsg = (yellowStarCount <= 3) ? PhoneMsgType.VotingResultNotPerfect : PhoneMsgType.VotingResultGood;

            // yellowStars needs at least five entries for a five-star result. The stars pop in 0.2
            // seconds apart.
            for (int i = 0; i < yellowStarCount; i++)
            {
                soundManager.PlaySound(CustomSoundMapping.Map.ShowStarEffect, SoundLayer.Main);
                LeanTween.scale(yellowStars[i], Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);
                yield return new WaitForSeconds(0.2f);
            }
            LeanTween.scale(titleText.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);

        }

        void ProcessAddTotalScore(float pScore)
        {
            // The cast truncates, so the counter shows whole numbers only.
            totalScoreText.text = ((int)pScore).ToString();
        }

        void ProcessAddFansScore(float pScore)
        {
            // At 0 no plus sign is shown; any positive value gets a "+ " prefix.
            string strNum = (pScore > 0) ? "+ " : string.Empty;

            fansScoreText.text = strNum + ((int)pScore).ToString();
        }

        IEnumerator StartProcessSingleScores()
        {
            yield return new WaitForSeconds(0.3f);

            stageScoreImage = scoreTextParent.transform.FindChild("Stage_Score").GetComponent<Image>();
            stageScoreImage.fillAmount = 0;
            // Each bar fills to its score divided by that category's maximum: stage 400, dance
            // 3200, effects 480, dress 600, makeup 720 and hair 480. Example: a dance score of
            // 1600 fills to 0.5. At 40 points per first-time effect, 480 equals twelve effects.
            LeanTween.value(gameObject, 0, gameData.StageScore / 400.0f, 1.0f).setOnUpdate(ProcessAddStageScore);
            // The number label is set straight to the final score; only the bar animates.
            stageScoreImage.GetComponentInChildren<Text>().text = gameData.StageScore.ToString();

            danceScoreImage = scoreTextParent.transform.FindChild("Dance_Score").GetComponent<Image>();
            danceScoreImage.fillAmount = 0;
            LeanTween.value(gameObject, 0, gameData.DanceScore / 3200.0f, 1.0f).setOnUpdate(ProcessAddDanceScore);
            danceScoreImage.GetComponentInChildren<Text>().text = gameData.DanceScore.ToString();

            effectScoreImage = scoreTextParent.transform.FindChild("Effects_Score").GetComponent<Image>();
            effectScoreImage.fillAmount = 0;
            LeanTween.value(gameObject, 0, gameData.EffectsScore / 480.0f, 1.0f).setOnUpdate(ProcessAddEffectScore);
            effectScoreImage.GetComponentInChildren<Text>().text = gameData.EffectsScore.ToString();

            dressScoreImage = scoreTextParent.transform.FindChild("Dressup_Score").GetComponent<Image>();
            dressScoreImage.fillAmount = 0;
            LeanTween.value(gameObject, 0, gameData.DressUpScore / 600.0f, 1.0f).setOnUpdate(ProcessAddDressScore);
            dressScoreImage.GetComponentInChildren<Text>().text = gameData.DressUpScore.ToString();

            makeupScoreImage = scoreTextParent.transform.FindChild("MakeupSalon_Score").GetComponent<Image>();
            makeupScoreImage.fillAmount = 0;
            LeanTween.value(gameObject, 0, gameData.MakeUpScore / 720.0f, 1.0f).setOnUpdate(ProcessAddMakeupScore);
            makeupScoreImage.GetComponentInChildren<Text>().text = gameData.MakeUpScore.ToString();

            hairSalonScoreImage = scoreTextParent.transform.FindChild("HairSalon_Score").GetComponent<Image>();
            hairSalonScoreImage.fillAmount = 0;
            LeanTween.value(gameObject, 0, gameData.HairSalonScore / 480.0f, 1.0f).setOnUpdate(ProcessAddHairSalonScore);
            hairSalonScoreImage.GetComponentInChildren<Text>().text = gameData.HairSalonScore.ToString();

        }

        void ProcessAddStageScore(float pScore)
        {
            stageScoreImage.fillAmount = pScore;
        }

        void ProcessAddDanceScore(float pScore)
        {
            danceScoreImage.fillAmount = pScore;
        }

        void ProcessAddEffectScore(float pScore)
        {
            effectScoreImage.fillAmount = pScore;
        }

        void ProcessAddDressScore(float pScore)
        {
            dressScoreImage.fillAmount = pScore;
        }
        void ProcessAddMakeupScore(float pScore)
        {
            makeupScoreImage.fillAmount = pScore;
        }
        void ProcessAddHairSalonScore(float pScore)
        {
            hairSalonScoreImage.fillAmount = pScore;
        }

        /// <summary>
        /// Button names not listed here are ignored, including the "VotingFinishedToScore" name
        /// this view dispatches on the same signal.
        /// </summary>
        private void ProcessNameButtonClicks(string pName)
        {
            switch (pName)
            {
                case "VotingPlayButton":
                    EnableTeachTip(false);
                    // Hides the preview panel by scaling the preview image's parent to zero.
                    previewVideoImage.transform.parent.localScale = Vector3.zero;
                    break;

                case "VotingClosePopup":
                    // Closes the hosting modal, then tells listeners the voting step is finished.
                    GetComponent<AppModalView>().Close();
                    nameButtonSignal.Dispatch("VotingFinishedToScore");
                    break;
            }
        }


        private void EnableTeachTip(bool pEnable)
        {
            // The tip is shown only when enabling is requested and ShowVideoTotalNum is exactly 1;
            // every other case hides it.
            if (recordStateModel.ShowVideoTotalNum != 1 || !pEnable)
            {
                tipShieldParent.transform.localScale = Vector3.zero;
                tipHandEffect.SetActive(false);
            }
            else
            {
                tipShieldParent.transform.localScale = Vector3.one;
                tipHandEffect.SetActive(true);
            }
        }
    }
}
