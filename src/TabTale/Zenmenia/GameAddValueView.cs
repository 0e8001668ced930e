/*
 * Animates a scene's progress bar when gold finishes moving, then reports when the scene fills.
 * Each GoldMoveFinishSignal value replays the star effect and joins a queue. A single coroutine
 * drains that queue in arrival order. For each value it writes the new total to GameData at once,
 * then steps the bar up one point every 0.03 s. When the stored value reaches the cap, it is
 * clamped, the effect shows for two seconds, and the gift and completion calls fire.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameAddValueView : GameView, IDragHandler
	{
		public Animation starAnima;
		public Image BarImage;
		public GameSceneId sceneId;
		public Text scoreText;
		public GameObject Effect;
		/// <summary>
		/// True while addStatuesValue runs, so values that arrive meanwhile are only queued and the
		/// same loop picks them up.
		/// </summary>
		private bool isAddValue;
		/// <summary>
		/// Cap for the scene value and divisor for the bar fill.
		/// </summary>
		private int maxValue=100;
		/// <summary>
		/// Queue of boxed ints taken from the front, oldest first.
		/// </summary>
		private ArrayList ScoreList=new ArrayList();

		[Inject]
		public GameData gameData{ get; set;}
		[Inject]
		public GoldMoveFinishSignal mGoldMoveFinishSignal { get; set; }
		[Inject]
		public GameRequestGiftSignal gameRequestGiftSignal { get; set; }
		[Inject]
		public GameRecordStateModel gameRecordStateModel{ get; set;}
		[Inject]
		public GamePluginManager pluginManager { get; set; }

		protected override void OnRegister ()
		{
			base.OnRegister ();
			if (scoreText != null) {
				// The text stays at 0 until the first queued value is processed, whatever the
				// stored value is.
				scoreText.text="0/100";
			}
			mGoldMoveFinishSignal.AddListener (AddValue);
		}

		protected override void OnUnRegister ()
		{
			mGoldMoveFinishSignal.RemoveListener (AddValue);
			starAnima = null;
			BarImage = null;
			scoreText = null;
			Effect = null;
			base.OnUnRegister ();
		}

		public void OnDrag (PointerEventData eventData)
		{
			
		}

		private void AddValue (int value)
		{
			// Stopping first makes every arrival replay the animation and particles from the
			// start.
			if (starAnima.isPlaying) {
				starAnima.Stop();
				if(starAnima.GetComponentInChildren<ParticleSystem> ()!=null)
				{
					starAnima.GetComponentInChildren<ParticleSystem> ().Stop ();
				}
			}
			starAnima.Play();
			if(starAnima.GetComponentInChildren<ParticleSystem> ()!=null)
			{
				starAnima.GetComponentInChildren<ParticleSystem> ().Play ();
			}
			ScoreList.Add(value);
			if (!isAddValue) {
				StartCoroutine ("addStatuesValue"); 
			}

		}

		private IEnumerator addStatuesValue ()
		{
			isAddValue=true;
			float count = 0.0f; 
			while (ScoreList.Count > 0) {
				int addValue=(int) ScoreList[0];
				ScoreList.RemoveAt(0);
				// An already full scene is held at the cap and the queued value is dropped.
				if (gameData.GetSceneValue(sceneId) >= maxValue) {
						scoreText.text=maxValue.ToString()+"/"+  maxValue.ToString();
						gameData.SetSceneValue(sceneId,maxValue);
						continue;
				}
				// Start the visual bar from the old value, because the stored value is raised on
				// the next line before the animation runs.
				float barValue=gameData.GetSceneValue(sceneId);
				gameData.AddSceneValue (sceneId,addValue);
				var curValue = 1; 
				// Example: the scene is at 90 and 20 arrives. The stored value becomes 110, and
				// the bar steps 10 times to 100, stopping at the cap before count reaches 20.
				while (count < addValue && barValue<maxValue) {
						count+=curValue;
						barValue+=curValue;
						BarImage.fillAmount = barValue/maxValue;
						if (scoreText != null) {
							scoreText.text=((int)barValue).ToString() +"/"+  maxValue.ToString();
						}
						  yield return new WaitForSeconds(0.03f);
					
				}
				// Resync with the stored value, since the stepped bar can stop short at the cap.
				scoreText.text=gameData.GetSceneValue(sceneId).ToString() + "/" + maxValue.ToString();
				count = 0;
				BarImage.fillAmount =gameData.GetSceneValue(sceneId)/maxValue;
				// Any total at or past the cap is clamped to exactly 100, so the equality check
				// below matches.
				if (gameData.GetSceneValue(sceneId) >= maxValue) {
						gameData.SetSceneValue(sceneId,maxValue);
						scoreText.text=maxValue.ToString()+"/"+  maxValue.ToString();
						if (Effect != null) {
						Effect.SetActive(true);
						StartCoroutine("CloseEffect");
						}
				}
				//-----------Flurry------------------
				if (sceneId == GameSceneId.HairSalon) {
						pluginManager.LogEvent ("Hair_Scene_Progress","Progress","progress bar filled " + (gameData.GetSceneValue(sceneId).ToString() + "%"));
				}
				// Only reached when a value lifts the scene to the cap from below; an already full
				// scene is skipped by the earlier continue.
				if (gameData.GetSceneValue (sceneId).Equals (100.0f)) {
					gameRequestGiftSignal.Dispatch (sceneId);
					gameRecordStateModel.AddSceneCompleteCount(sceneId);
					pluginManager.SceneCompleteRecord (sceneId);
					pluginManager.StartCurSceneCompleteDurationFlurry();
				}
			}
			// Cleared so the next AddValue starts a fresh coroutine.
			isAddValue =false;

		}
		private IEnumerator CloseEffect ()
		{
			yield return new WaitForSeconds(2f);
			Effect.SetActive(false);
		}
	}
}
