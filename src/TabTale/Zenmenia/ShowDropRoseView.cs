/*
 * Spawns rose objects under this transform that fly along random spline paths while the rose
 * signal keeps the effect on. The signal value 0 starts a spawning coroutine, 1 clears the shared
 * flag that keeps the coroutine looping, and 2 destroys every object under this transform that
 * carries a BoxCollider. CreateRose builds each rose's five-point path and hands it to LeanTween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    public class ShowDropRoseView : GameView
    {
        public GameObject rosePrefab;
        public float factor = 100;

        [Inject]
        public GameData gameData { get; set; }

        private bool isEffectShow = false;
        /// <summary>
        /// Each spawned rose's path points are appended here.
        /// </summary>
        private List<List<Vector3>> recordVecs;

        protected override void OnRegister()
        {
            base.OnRegister();

            gameData.showEffectRoseSignal.AddListener(ShowRoseEffectEvent);
            recordVecs = new List<List<Vector3>>();
        }

        protected override void OnUnRegister()
        {
            gameData.showEffectRoseSignal.RemoveListener(ShowRoseEffectEvent);
            base.OnUnRegister();
        }

        private void ShowRoseEffectEvent(int pShow)
        {
            // Signals are ignored unless the grandparent object is active, which needs this
            // transform to have two parent levels.
            if (!transform.parent.parent.gameObject.activeSelf)
                return;

            switch (pShow)
            {
                case 0:
                    // Each 0 starts another coroutine. Two starts without a stop run two loops
                    // that share isEffectShow, and a single 1 ends both.
                    StartCoroutine(StartPlayRoseEffect());
                    break;
                case 1:
                    isEffectShow = false;
                    break;
                case 2:
                    BoxCollider[] cols = transform.GetComponentsInChildren<BoxCollider>();
                    for (int i = 0; i < cols.Length; i++)
                    {
                        Destroy(cols[i].gameObject);
                    }
                    break;

            }
        }

        IEnumerator StartPlayRoseEffect()
        {
            isEffectShow = true;

            float counter = 0;
            while (isEffectShow)
            {
                // counter holds the next spawn time. Starting at 0 makes the first rose spawn at
                // once, then one every 0.1 to 0.5 seconds.
                if (counter < Time.time)
                {
                    counter = Time.time + Random.Range(0.1f, 0.5f);
                    CreateRose();
                }
                // The flag and the clock are checked once per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        void CreateRose()
        {
            GameObject rose = Instantiate(rosePrefab);
            rose.transform.SetParent(transform);
            // Roses start up to one unit left or right of this transform.
            rose.transform.localPosition = Vector3.right * Random.Range(-1f, 1f);
            // Faces the rose toward a point 1 to 1.8 units up the world y axis, then adds a random
            // 0 to 180 degree yaw.
            rose.transform.LookAt(Vector3.up * Random.Range(1f, 1.8f));
            rose.transform.localEulerAngles += Vector3.up * Random.Range(0f, 180f);
            // Start points sit slightly above and behind the origin. End points land at y 0,
            // between 7 and 4 units behind, with x up to 1.5 either side.
            Vector3 firstVec = new Vector3(Random.Range(-1f, 1f), Random.Range(0.2f, 1f), Random.Range(-0.2f, 0f));
            Vector3 endVec = new Vector3(Random.Range(-1.5f, 1.5f), 0, Random.Range(-4, -7f));
            List<Vector3> newVecs = new List<Vector3>();
            newVecs.Add(firstVec);
            float heightPos = Random.Range(1.5f, 2.2f);
            // Both middle points share one random height, at 30% and 70% of the way from start to
            // end in x and z. Example: start (0.5, 0.6, -0.1) and end (1, 0, -5) give (0.65, h,
            // -1.57) and (0.85, h, -3.53).
            newVecs.Add(new Vector3(firstVec.x * 0.7f + endVec.x * 0.3f, heightPos, firstVec.z * 0.7f + endVec.z * 0.3f));
            newVecs.Add(new Vector3(firstVec.x * 0.3f + endVec.x * 0.7f, heightPos, firstVec.z * 0.3f + endVec.z * 0.7f));
            newVecs.Add(endVec);
            newVecs.Add(endVec);
            if (newVecs.Count < 4)
                return;
            recordVecs.Add(newVecs);
            // The flight lasts a random 1 to 2 seconds and uses local coordinates under this
            // transform.
            LeanTween.moveSplineLocal(rose, newVecs.ToArray(), UnityEngine.Random.Range(1f, 2f));
        }
    }
}
