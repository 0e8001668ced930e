/*
 * Spawns gold prefabs under a named UI anchor, each carrying part of a score value, and declares
 * the signals that trigger them. GenerateStarSingal supplies a count and a total value, and the
 * training signal supplies a value for a single star. GenerateArrayStar splits the total: an even
 * division goes to GenerateStar with equal shares, otherwise all but the last star share it and
 * the last takes the remainder. Stars appear one by one with random 0.4–0.61 s gaps, each at a
 * random x inside its own starRange entry. They are kept in stars so that DestoryStar can later
 * make each one fly to its target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TabTale.Zenmenia
{
    public class GameGenerateStarView : GameView
    {

        [Inject]
        public GenerateStarSingal mGenerateStarSingal { get; set; }

        [Inject]
        public GenerateTraningStarSignal mGenerateTraningStarSignal { get; set; }

        [Inject]
        public GameData mGameData { get; set; }

        /// <summary>
        /// One x range per star slot (x is the minimum, y the maximum). Its length sets the size of
        /// stars, so a dispatched count must not exceed it.
        /// </summary>
        public Vector2[] starRange;
        /// <summary>
        /// Shared local y position for every spawned star.
        /// </summary>
        public float y;
        /// <summary>
        /// One slot per star index; each new run overwrites the slots it reaches.
        /// </summary>
        private GameObject[] stars;
        /// <summary>
        /// Resources path of the prefab loaded for each star.
        /// </summary>
        public string starPerfabName = "UIPrefabs/Gold";
        /// <summary>
        /// Looked up by name with GameObject.Find for every star spawned.
        /// </summary>
        public string ParentGameObjectName = "AnchorBottom";


        protected override void OnRegister()
        {
            base.OnRegister();
            mGenerateStarSingal.AddListener(startGenerateStar);
            mGenerateTraningStarSignal.AddListener(startGenerateTraningStar);
            // Sized once at registration from starRange.
            stars = new GameObject[starRange.Length];
        }

        protected override void OnUnRegister()
        {

            mGenerateStarSingal.RemoveListener(startGenerateStar);
            mGenerateTraningStarSignal.RemoveListener(startGenerateTraningStar);
            base.OnUnRegister();
        }

        void startGenerateStar(int count, int value)
        {
            StartCoroutine(GenerateArrayStar(count, value));
        }

        void startGenerateTraningStar(int value)
        {
            // A training reward is a single star holding the whole value; any value divides by 1,
            // so it goes straight to GenerateStar.
            startGenerateStar(1, value);
        }

        void DestroyAllStar()
        {
            StartCoroutine("DestoryStar");
        }


        /// <summary>
        /// 生成正态分布星星
        /// </summary>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        IEnumerator GenerateStar(int count, int value)
        {
            float m_XPos = 0;

            for (int i = 0; i < count; i++)
            {
                GameObject star = Instantiate(Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
                star.transform.SetParent(GameObject.Find(ParentGameObjectName).transform);

                // Stars from the third one on (index 2 and up) are flagged isLeft. Outside the
                // Clinic scene they are also mirrored by a 180° y rotation on both the root and
                // its "Gold" child.
                if (i > 1)
                {
                    star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().isLeft = true;
                    if (mGameData.currentSceneId != GameSceneId.Clinic)
                    {
                        star.transform.localEulerAngles = new Vector3(0, 180, 0);
                        star.transform.Find("Gold").localEulerAngles = new Vector3(0, 180, 0);
                    }
                }

                // Every star from this path carries the same share of the value.
                star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().value = value;
                m_XPos = Random.Range(starRange[i].x, starRange[i].y);
                star.transform.localPosition = new Vector3(m_XPos, y, 0);
                star.transform.localScale = Vector3.one;
                // Moved to the end of the anchor's children so it draws above earlier siblings.
                star.transform.SetAsLastSibling();
                var delayTime = Random.Range(0.4f, 0.61f);
                stars[i] = star;
                // Waits 0.4–0.61 s before the next star, so a run of 5 stars takes about two to
                // three seconds.
                yield return new WaitForSeconds(delayTime);
            }
        }

        /// <summary>
        /// 生成均匀分布的星星
        /// </summary>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        IEnumerator GenerateArrayStar(int count, int value)
        {
            int[] arrValue = new int[count];
            // An even split needs no remainder star: 5 stars for 25 become five stars of 5 each.
            if (value % count == 0) {
                StartCoroutine(GenerateStar(count, value / count));
                yield break;
            }
            for (int i = 0; i < count - 1; i++)
            {
                // Otherwise the first count − 1 stars share the value evenly. For 7 stars and 25,
                // six stars get 25 / 6 = 4 and the last gets 25 % 6 = 1, so the parts always add
                // back to the value. Two stars with 25 give 25 and 0.
                arrValue[i] = value / (count - 1);
            }
            arrValue[count - 1] = value % (count - 1);
            float m_XPos = 0;
            for (int j = 0; j < count; j++)
            {
                GameObject star = Instantiate(Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
                star.transform.SetParent(GameObject.Find(ParentGameObjectName).transform);
                if (j > 1)
                {
                    star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().isLeft = true;
                    if (mGameData.currentSceneId != GameSceneId.Clinic)
                    {
                        star.transform.localEulerAngles = new Vector3(0, 180, 0);
                        star.transform.Find("Gold").localEulerAngles = new Vector3(0, 180, 0);
                    }
                }
                star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().value = arrValue[j];
                m_XPos = Random.Range(starRange[j].x, starRange[j].y);
                star.transform.localPosition = new Vector3(m_XPos, y, 0);
                star.transform.localScale = Vector3.one;
                star.transform.SetAsLastSibling();
                var delayTime = Random.Range(0.4f, 0.61f);
                stars[j] = star;
                yield return new WaitForSeconds(delayTime);
            }
        }

        IEnumerator DestoryStar()
        {
            // Walks every slot, waiting 0.4–0.61 s before each one, and skips empty slots.
            for (int index = 0; index < starRange.Length; index++)
            {
                var delayTime = Random.Range(0.4f, 0.61f);
                yield return new WaitForSeconds(delayTime);
                if (stars[index] != null) stars[index].GetComponentInChildren<GameRestaurantGoldMoveView>().FlyToTarget();
            }
        }
    }
    /// <summary>
    /// Signal carrying a star count and a total value, in that order.
    /// </summary>
    public class GenerateStarSingal : strange.extensions.signal.impl.Signal<int, int>
    {
        public enum HanderTypeEnum { MakeupScene_Reward, MakeupScene_DressClick }

        /// <summary>
        /// Always dispatches five stars sharing pValue, whatever pHanderType is.
        /// </summary>
        public void Dispatch(HanderTypeEnum pHanderType, int pValue)
        {
            Dispatch(5, pValue);
        }
    }
    public class DestoryStarSingal : strange.extensions.signal.impl.Signal { }
}
