/*
 * Plays a frame-by-frame sprite animation on the UI Image of the same object, using sprites loaded
 * from Resources under the names mPrefix plus a number. ResetList rebuilds the frame list on Start
 * and OnEnable. Update steps through the frames at framesPerSecond and, after a delay of time
 * seconds, plays the attached Animation once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameMapSpriteChangeView : MonoBehaviour {

	public int initIndex;
	public int maxIndex;
	public string mPrefix = string.Empty;
	public bool mSnap = true;

	public int framesPerSecond;


	public Animation ani;
	System.Collections.ArrayList mList = new System.Collections.ArrayList();
	private Sprite mSprite;
	int mIndex = 4;
	protected float mDelta = 0f;

	public float time;

	bool isStart = false;

	// Use this for initialization
	void Start ()
	{
		ResetList ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mList.Count > 1 && Application.isPlaying && framesPerSecond > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / framesPerSecond;
			
			// Leftover time carries over. For example, at 10 fps the rate is 0.1, so a delta of
			// 0.13 advances one frame and keeps 0.03. Only one frame advances per Update, however
			// much time has built up.
			if (rate < mDelta)
			{
				// The coroutine starts on every frame step, but isStart lets ani.Play run only on
				// the first one to finish its wait.
				StartCoroutine("PlayAnimation");
				mDelta = (rate > 0f ? mDelta - rate : 0f);
				if (++mIndex >= mList.Count) mIndex = 0;

				GetComponent<Image> ().sprite = (Sprite)mList[mIndex];

				if (mSnap)
				{
					GetComponent<Image> ().SetNativeSize();
				}
			}
		}
	}

	IEnumerator PlayAnimation()
	{
		yield return new WaitForSeconds (time);
		if (!isStart) {
			isStart = true;
			ani.Play ();
		}
	}
	
	void OnEnable ()
	{
		ResetList ();
	}

	void ResetList()
	{
		// The first call remembers the Image's original sprite. Later calls destroy the displayed
		// sprite when it is not one of the frame copies, since the copies are destroyed just
		// below.
		if (mSprite == null) mSprite = GetComponent<Image>().sprite;
		else if (!mList.Contains(GetComponent<Image>().sprite)) Destroy(GetComponent<Image>().sprite);

		mIndex = 0;
		foreach (Sprite lSprite in mList) Destroy(lSprite);
		mList.Clear ();
		// Before any step, the Image shows the copy loaded as mPrefix + 1, whatever initIndex is.
		GetComponent<Image> ().sprite = Instantiate (Resources.Load (mPrefix + (mIndex + 1), typeof(Sprite))) as Sprite;
        
		// Frames initIndex through maxIndex are inclusive; for example, initIndex 1 and maxIndex 4
		// load four sprites.
		for (int i = initIndex; i <= maxIndex; ++i)
		{
			mList.Add(Instantiate (Resources.Load (mPrefix + i, typeof(Sprite))) as Sprite);
		}

	}
}
}
