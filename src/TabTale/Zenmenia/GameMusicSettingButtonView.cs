/*
 * Toggles music on and off from a button. On register it remembers the button's starting sprite as
 * the on image, reads the saved MusicIsOn setting and applies it. Each click flips the setting,
 * saves it to the plugin manager, updates the sprite and the sound layers, and logs the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
    public class GameMusicSettingButtonView : GameUIButtonView
    {
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GamePluginManager pluginMgr { get; set; }
        /// <summary>
        /// Shown while music is off; recordSprite is shown while it is on.
        /// </summary>
        public Sprite switchSprite;
        Sprite recordSprite;
        Image targetImage;
        
        public bool isOn = true;

        #region override Unity Element

        protected override void OnRegister()
        {
            base.OnRegister();

            targetImage = transform.GetComponent<Image>();
            // Captured before SetImageStatus runs, so the prefab's own sprite serves as the on
            // image.
            recordSprite = targetImage.sprite;
            isOn = pluginMgr.MusicIsOn;
            SetImageStatus();
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
        }

        #endregion

        public void OnClick()
        {
            isOn = !isOn;
            pluginMgr.MusicIsOn = isOn;
            
            SetImageStatus();
            // The label logged is the state after the flip, so turning sound off logs Sound_Off.
            pluginMgr.LogEvent("Cover_Page","Clicks",!isOn ? "Sound_Off" : "Sound_On");
        }

        #region Private Methods

        /// <summary>
        /// Also applies the audio state, which is why it runs at register as well: sound matches
        /// the saved setting as soon as the button appears.
        /// </summary>
        private void SetImageStatus()
        {
            targetImage.sprite = !isOn ? switchSprite : recordSprite;
            targetImage.SetNativeSize();
            if (isOn == true)
            {
                soundManager.UnMuteAllLayers(true);
            }
            else
            {
                // The Main layer is stopped first, then every layer is muted.
                soundManager.StopSoundLayer(SoundLayer.Main);
                soundManager.MuteAllLayers();
            }
        }

        #endregion
    }
}
