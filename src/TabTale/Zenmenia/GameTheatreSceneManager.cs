/*
 * Holding the A key plays a fixed sequence of dance clips one after another on the assigned
 * Animation. The mIsPlaying flag stops the coroutine from starting again until the run completes.
 */
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
	// 利用例子
	public class GameTheatreSceneManager : MonoBehaviour {

		public Animation charaterAnimation;
		public string[] sequence = { "02", "07", "10", "11", "12"};//人物动作（生硬的动画组接效果）
		private bool mIsPlaying = false;

		void Update () 
		{
			if (Input.GetKey(KeyCode.A) == true && mIsPlaying == false) 
			{
				mIsPlaying = true;
				StartCoroutine(PlayCharacterAnimation());
			}
		}

		IEnumerator PlayCharacterAnimation()
		{
			for (int i = 0; i < charaterAnimation.GetClipCount (); i++) 
			{
				// With sequence entry "07", the clip looked up and played is "dance_007". The same
				// name then selects the AnimationState whose speed is raised.
				charaterAnimation.clip = charaterAnimation.GetClip("dance_0" + sequence[i]);
				charaterAnimation.Play (); 
				charaterAnimation["dance_0" + sequence[i]].speed = 1.1f;//加速1.1倍，过渡自然一些.

				while (charaterAnimation.isPlaying)
					yield return new WaitForEndOfFrame ();
			}
			mIsPlaying = false;
		}
	}
}
