/*
 * A tappable bacterium with a looping animation. Enabling restores the sprite captured at
 * registration, resets the image to opaque white and plays the animation at 0.7 speed. The first
 * tap after enabling plays sounds chosen by digits in targetSpr's name and stops the animation. It
 * also swaps in targetSpr, fades the image out after half a second and dispatches
 * BacteriaCountAddSignal, which the comb view counts.
 */
using System.Collections;
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSalonBugAniView : GameView, IPointerClickHandler
    {
		[Inject]
		public BacteriaCountAddSignal mBacteriaCountAddSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }

        public Sprite targetSpr;
        public Animation anim;

        private Sprite initSpr;
        /// <summary>
        /// Set on enable and cleared by the first tap, so each enable reports at most one tap.
        /// </summary>
        private bool IsCanClick;

        public GameObject target;

        protected override void OnRegister()
        {
            // OnEnable restores this sprite, undoing the swap to targetSpr made by a tap.
            initSpr = target.GetComponent<Image>().sprite;
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
        }



        private void OnEnable()
        {
            IsCanClick = true;
            target.GetComponent<Image>().sprite = initSpr;
			// Restores the alpha that FadeOut tweened to zero.
			target.GetComponent<Image>().color = Color.white;
            anim[anim.clip.name].speed = 0.7f;
            anim.Play();
        }

        private void OnDisable()
        {
            anim.Stop();
        }

        public void OnPointerClick(PointerEventData eventData)
        {

            if (!IsCanClick)
                return;
            // These checks are independent, so a name containing several of the digits plays
            // several sounds.
            if (targetSpr.name.Contains("1"))
			{
                soundManager.PlaySound(CustomSoundMapping.Map.Bacteria01, SoundLayer.Main);
			}
			if (targetSpr.name.Contains("2"))
			{
				soundManager.PlaySound(CustomSoundMapping.Map.Bacteria02, SoundLayer.Main);
			}
			if (targetSpr.name.Contains("3"))
			{
				soundManager.PlaySound(CustomSoundMapping.Map.Bacteria03, SoundLayer.Main);
			}
			if (targetSpr.name.Contains("4"))
			{
				soundManager.PlaySound(CustomSoundMapping.Map.Bacteria04, SoundLayer.Main);
			}
            IsCanClick = false;
			// Stopped before the swap so the animation cannot overwrite the tapped sprite.
			anim.Stop();
            target.GetComponent<Image>().sprite = targetSpr;
            StartCoroutine("FadeOut");
			mBacteriaCountAddSignal.Dispatch();
        }

        IEnumerator FadeOut()
        {
            yield return new WaitForSeconds(0.5f);
            LeanTween.color(target.GetComponent<RectTransform>(), new Color(1, 1, 1, 0), 0.5f);
        }
    }
}
