/*
 * Animates an Image's fillAmount toward ValueTo whenever ClinicPlayAniSignal fires while this
 * object is enabled, with a delay and sound that depend on the item. OnEnable subscribes;
 * OnDisable unsubscribes and stops the running coroutine, so the signal is only heard while the
 * object is active.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameScaleView:GameView
    {
        [Inject]
        public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }


        public float ValueFrom;
        public float ValueTo;
        public float speed;
        private GameClinicItemId itemId;

        protected override void OnRegister()
        {
            base.OnRegister();

        }

        protected override void OnUnRegister()
        {
 
            base.OnUnRegister();
        }

        private void StartPlaying(GameClinicItemId itemid)
        {
            itemId = itemid;
            // The coroutine is started by name so OnDisable can stop it with
            // StopCoroutine("StartProcess").
            StartCoroutine("StartProcess");
        }

        private void OnEnable()
        {
            GetComponent<Image>().enabled = true;
            mClinicPlayAniSignal.AddListener(StartPlaying);
           
        }

        private void OnDisable()
        {
            StopCoroutine("StartProcess");
            mClinicPlayAniSignal.RemoveListener(StartPlaying);
        }

        private IEnumerator StartProcess()
        {
            if (gameObject.name == "termomete_03")
            {
                GetComponent<Image>().enabled = false;
            }

            // Every item except Injector waits one second before filling.
            if (itemId != GameClinicItemId.Injector)
            {
                yield return new WaitForSeconds(1);
            }

            if (itemId == GameClinicItemId.Termomete)
            {
                if (gameObject.name != "termomete_03")
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.Thermometer, SoundLayer.Main);
                }
            }

            // Direction comes from ValueFrom and ValueTo. The loop starts from the current
            // fillAmount, and the clamp stops it exactly at ValueTo and snaps a fill outside the
            // range onto the nearer end.
            if (ValueFrom > ValueTo)
            {
                while(gameObject.GetComponent<Image>().fillAmount > ValueTo)
                {
                    gameObject.GetComponent<Image>().fillAmount -= Time.deltaTime * speed;
                 
                    gameObject.GetComponent<Image>().fillAmount = Mathf.Clamp(gameObject.GetComponent<Image>().fillAmount, ValueTo, ValueFrom);
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // For example, with ValueFrom 0, ValueTo 0.6 and speed 0.5, the fill grows 0.5 per
                // second and reaches 0.6 after about 1.2 s.
                while(gameObject.GetComponent<Image>().fillAmount < ValueTo)
                {
                    gameObject.GetComponent<Image>().fillAmount += Time.deltaTime * speed;
                    gameObject.GetComponent<Image>().fillAmount = Mathf.Clamp(gameObject.GetComponent<Image>().fillAmount, ValueFrom, ValueTo);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
