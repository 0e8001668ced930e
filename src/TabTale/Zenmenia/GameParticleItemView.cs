/*
 * Destroys its GameObject once the attached ParticleSystem is no longer alive, checking each
 * frame; without a ParticleSystem it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameParticleItemView : MonoBehaviour {


        void Update()
        {
            if (gameObject.GetComponent<ParticleSystem>() == null)
                return;
            if (!gameObject.GetComponent<ParticleSystem>().IsAlive())
                Destroy(this.gameObject);
        }
    }
}
