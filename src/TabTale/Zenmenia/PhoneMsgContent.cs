using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The contents a phone message of one type may show, and the layout that shows them.
	/// </summary>
	[System.Serializable]
	public class PhoneMsgContent
	{
		public PhoneMsgType type;
		public PhoneContentItem[] content;
		public Transform trans;
	}

	[System.Serializable]
	public class PhoneContentItem
	{
		public Transform trans;
		public GameSceneId btnSceneId;
		public string contentLocalization;
		public string[] btnLocalization;
	}

	[System.Serializable]
	public class PhoneSenderSpriteMap
	{
		public string name;
		public Sprite sprite;
	}
}
