/*
 * Flip-book animation for a UI Image: Update steps through spriteList at framesPerSecond and can
 * resize the Image to each sprite's native size. It times frames with unscaled real time when
 * IsRealTime is set and with Time.smoothDeltaTime otherwise.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpriteTest : MonoBehaviour {
	public List<Sprite> spriteList;
	Sprite mSprite;
	int initIndex;
	int maxIndex;

	/// <summary>
	/// Value used for frame timing.
	/// </summary>

	public int framesPerSecond;

	public bool IsRealTime;

	/// <summary>
	/// Whether the sprite will be snapped to its native size or not.
	/// </summary>

	public bool mSnap = true;

	protected float mDelta;
	int mIndex = 0;
	float mStartTime;

	void Start()
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<Image>().sprite;
		}
		initIndex = 0;
		maxIndex = spriteList.Count;
		if (IsRealTime)
		{
			mStartTime = Time.realtimeSinceStartup;
		}
	}
	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{ 
			// Resetting the start time on resume keeps the time spent paused from landing in
			// mDelta as one large jump.
			mStartTime = Time.realtimeSinceStartup;
		}
	}
	void Update()
	{
		if (spriteList.Count>1 && Application.isPlaying && framesPerSecond > 0)
		{
			if (IsRealTime)
			{
				mDelta += Time.realtimeSinceStartup - mStartTime;
				mStartTime = Time.realtimeSinceStartup;
			}
			else
			{
				mDelta += Time.smoothDeltaTime;
			}

			float rate = 1f / framesPerSecond;

			if (rate < mDelta)
			{
				// Leftover time carries over: at 10 fps the rate is 0.1, so an mDelta of 0.13
				// becomes 0.03. Only one frame advances per Update, even when several intervals
				// have passed.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;

				if (++mIndex >= spriteList.Count)
				{
					mIndex = 0;
				}

				GetComponent<Image>().sprite = spriteList[mIndex];

				if (mSnap)
				{
					GetComponent<Image>().SetNativeSize();
				}
			}
		}
	}
}
