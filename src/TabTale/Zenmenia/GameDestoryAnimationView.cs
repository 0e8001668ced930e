/*
 * Plays out a one-shot animation and then removes its object: Start finds the first Animation
 * among its children and starts a fade, and Update destroys the object once that animation stops
 * playing.
 */
using System.Collections;
using System.Collections.Generic;
using tabtale;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine;


namespace TabTale.Zenmenia
{
  public class GameDestoryAnimationView : MonoBehaviour
  {
    Animation mAnimation;

	  public GameDestoryAnimationView()
	  {
	  }

    private void Start()
    {
      mAnimation = GetComponentInChildren<Animation>();
	    StartCoroutine("StartAlphaChange");
    }

    private void Update()
    {
      // Without an Animation, this script never destroys the object.
      if(mAnimation == null)
      {
        return;
      }

      if(mAnimation.isPlaying == false)
      {
        Destroy(gameObject);
      }
    }

	  /// <summary>
	  /// After 0.67 seconds, tweens the colour of the animation's RectTransform to transparent
	  /// white over 0.2 seconds.
	  /// </summary>
	  IEnumerator StartAlphaChange()
	  {
		  yield return new WaitForSeconds(0.67f);
		  if (mAnimation != null)
			  LeanTween.color(mAnimation.GetComponent<RectTransform>(), new Color(1, 1, 1, 0), 0.2f);
	  }
  }
}
