// Stand-in for the publisher's rewarded video ads: never ready, and every request is answered
// at once as not watched.
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public enum GameElementType { Item, State }

	public class GameElementData
	{
		public GameElementType type;
		public string key;
		public int value;
		public GameElementData(GameElementType type, string key, int value = 0) { this.type = type; this.key = key; this.value = value; }
	}

	public class RequestRewardedAdsSignal : Signal<GameElementData> { }
	public class RewardedAdResultSignal : Signal<bool, GameElementData> { }

	public interface IRewardedAds { bool IsAdReady(); }

	public class RewardedAds : IRewardedAds
	{
		[Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
		[Inject] public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

		[PostConstruct]
		public void PostConstruct() { requestRewardedAdsSignal.AddListener(OnRequest); }

		public bool IsAdReady() { return false; }

		void OnRequest(GameElementData data)
		{
			Debug.Log("rewarded ad " + data.key + " not watched");
			rewardedAdResultSignal.Dispatch(false, data);
		}
	}
}
