/*
 * Shows a phone message's sender. Setting SenderType picks the matching designer entry and fills
 * the name text and avatar images from one of its sender entries. It records that sprite's name,
 * then SetTitleSender fills two header images with sprites whose names differ from it and from
 * each other. Friends picks the sender by the current role name, other types use GetRandomItem,
 * and None hides the avatar and name.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

#region class
[System.Serializable]
public class DesignerDataMode
{
	public TabTale.Zenmenia.PhoneSenderType senderType;

	public PhoneSenderInfos[] senderInfos;
}

[System.Serializable]
public class PhoneSenderInfos
{
	public string name;
	public Sprite sprite;
}
#endregion

public class GamePhoneMessageDesignerView : GameView
{
	public DesignerDataMode[] designer;

	public Image image;
	public Text text;
	public Sprite[] allSenderHeader;

	public Sprite emptySender;

	public Image titleSender0;
	public Image titleSender0bg;
	public Image titleSender1;
	public Image titleSender2;

	private string mCurSenderSpriteName;

	private PhoneSenderType _sender;

	public PhoneSenderType SenderType
	{
		set
		{
			_sender = value;
			if (_sender == PhoneSenderType.None)
			{
				if (titleSender0 != null)
				{
					titleSender0.sprite = emptySender;
					titleSender0.SetNativeSize();
					titleSender0.transform.localPosition = Vector3.zero;
				}
				image.transform.parent.gameObject.SetActive(false);

				text.gameObject.SetActive(false);
			}
			else
			{
				// Only the first designer entry whose senderType matches is used, because of the
				// break; with no match nothing changes and mCurSenderSpriteName keeps its earlier
				// value.
				for (int i = 0; i < designer.Length; i++)
				{
					if (designer[i].senderType == _sender)
					{
						var senders = designer[i].senderInfos;
						if (_sender == PhoneSenderType.Friends)
						{
							var curName = gamedata.CurRoleName(false).ToLower();
							for (int sIndex = 0; sIndex < senders.Length; sIndex++)
							{
								// Names compare case-insensitively, so "SENDER" matches a role
								// name "sender"; the loop doesn't stop, so with several matches
								// the last one wins.
								if (senders[sIndex].name.ToLower() == curName)
								{
									text.text = senders[sIndex].name;
									image.sprite = senders[sIndex].sprite;
									image.SetNativeSize();
									if (titleSender0 != null)
									{
										titleSender0.sprite = senders[sIndex].sprite;
										titleSender0.SetNativeSize();
									}

									mCurSenderSpriteName = senders[sIndex].sprite.name;
								}
							}
						}
						else
						{
							PhoneSenderInfos info = senders.GetRandomItem();
							text.text = info.name;
							image.sprite = info.sprite;
							image.SetNativeSize();
							if (titleSender0 != null)
							{
								titleSender0.sprite = info.sprite;
								titleSender0.SetNativeSize();
							}

							mCurSenderSpriteName = info.sprite.name;
						}
						break;
					}
				}
			}

			// Runs for None as well, passing true so the first header's background is hidden.
			SetTitleSender(_sender == PhoneSenderType.None);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
	private void SetTitleSender(bool pEmpty)
	{
		if (pEmpty && titleSender0bg != null)
		{
			titleSender0bg.enabled = false;
		}
		Sprite sp1 = allSenderHeader.GetRandomItem();
		while (sp1.name == mCurSenderSpriteName)
		{
			sp1 = allSenderHeader.GetRandomItem();
		}
		titleSender1.sprite = sp1;
		titleSender1.SetNativeSize();

		Sprite sp2 = allSenderHeader.GetRandomItem();
		while (sp2.name == mCurSenderSpriteName || sp2.name == sp1.name)
		{
			sp2 = allSenderHeader.GetRandomItem();
		}
		titleSender2.sprite = sp2;
		titleSender2.SetNativeSize();
	}

	[Inject]
	public GameData gamedata { get; set; }

	
}
