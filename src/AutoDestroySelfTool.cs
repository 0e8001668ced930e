/*
 * Destroys its own GameObject lifeTime seconds after registration, checked each frame in Update
 * against Time.time. If an AudioSource is attached and the music sound layer is muted,
 * registration also stops that audio.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Plugins;

public class AutoDestroySelfTool : GameView
{
    #region Injects
    [Inject]
    public SoundManager soundManager { get; set; }

    #endregion

    float timeRecord;
    public float lifeTime = 1;
    protected override void OnRegister()
    {
        base.OnRegister();
        timeRecord = Time.time + lifeTime;
        if (GetComponent<AudioSource>() == null)
        {
            return;
        }
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            GetComponent<AudioSource>().Stop();
        }
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    void Update()
    {
        // Registered at 5.0 with lifeTime 1, the object is destroyed on the first frame at 6.0 or
        // later.
        if (timeRecord > Time.time)
        {
            return;
        }
        Destroy(this.gameObject);
    }
}
