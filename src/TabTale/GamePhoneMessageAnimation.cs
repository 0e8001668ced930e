/*
 * Plays a LeanTween pop-in and pop-out on AnimGo as coroutines: StartAnim waits 0.1 seconds, then
 * scales it from zero to full size and, when both anchors are set, moves it from originrTrans to
 * targetTrans, while EndAnim runs the reverse at once. Each one yields for the tween time, so a
 * caller yielding on it resumes once the tween's duration has passed. With no AnimGo, both end
 * immediately.
 */
namespace TabTale
{
    using UnityEngine;
    using System.Collections;

    public class GamePhoneMessageAnimation : MonoBehaviour
    {
        public GameObject AnimGo;
        public Transform originrTrans;
        public Transform targetTrans;
        /// <summary>
        /// Shared by all instances and by both directions, and used both as the tween length and as
        /// the wait after it.
        /// </summary>
        static float animTime = 0.5f;


        /// <summary>
        /// 毛玻璃向外擴散的動畫
        /// </summary>
        /// <returns>The anim.</returns>
        public IEnumerator StartAnim()
        {
            if (AnimGo != null)
            {
					yield return new WaitForSeconds(0.1f);
                if (originrTrans != null && targetTrans != null)
                {
                    LeanTween.move(AnimGo, targetTrans.position, animTime).setFrom(originrTrans.position).setEase(LeanTweenType.easeInOutQuad);
                }
                LeanTween.scale(AnimGo, Vector3.one, animTime).setFrom(Vector3.zero).setEase(LeanTweenType.easeInOutQuad);
                yield return (new WaitForSeconds(animTime));

            }
        }

        /// <summary>
        /// 毛玻璃縮掉的動畫
        /// </summary>
        /// <returns>The anim.</returns>
        public IEnumerator EndAnim()
        {
            if (AnimGo != null)
            {
                if (originrTrans != null && targetTrans != null)
                {
                    LeanTween.move(AnimGo, originrTrans.position, animTime).setFrom(targetTrans.position).setEase(LeanTweenType.easeInOutQuad);
                }
                LeanTween.scale(AnimGo, Vector3.zero, animTime).setFrom(Vector3.one).setEase(LeanTweenType.easeInOutQuad);
                yield return (new WaitForSeconds(animTime));
            }
        }
    }
}
