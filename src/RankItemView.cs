/*
 * Fills the leaderboard row for the local player. setMyRank swaps the row background, shows the
 * character name, makes the name clickable and starts a coroutine that loads the avatar image from
 * the plugin manager's persistent path. When loading finishes, the icon sprite is replaced if a
 * texture arrived, and the icon is made clickable.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;

public class RankItemView :  GameView{

	public Text mPlayerName;
	public Text mPlayerFans;

	[Inject]
	public GamePluginManager pluginManager{ get; set; }

	[Inject]
	public GameData gameData{ get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel{ get; set; }

	public Image mPlayerIcon;
	public GameObject mPlayerNameBG;
	public Sprite mMyRankItemBG;
	public GameObject mIconHand;
	public GameObject mNameHand;

	void Start () {
	}
	
	void Update () {
		
	}

	public void setMyRankName()
	{
		mPlayerName.text = gameData.curCharacterName;
	}
	
	public void setMyRank()
	{

		GetComponent<Image>().sprite = mMyRankItemBG;
		mPlayerName.text = gameData.curCharacterName;
		// The name background becomes a button with the RankPlayerClickName id.
		GameCommonIdButtonView buttonView = mPlayerNameBG.gameObject.AddComponent<GameCommonIdButtonView>();
		buttonView.selfButtonId = GameButtonID.RankPlayerClickName;

		StartCoroutine (setPlayerIcon ());
	}

	IEnumerator setPlayerIcon ()
	{
		string path = pluginManager.GetTexturePersistentDataPath (pluginManager.characterAvatarImagePath);
		yield return StartCoroutine (pluginManager.ProcessDownloadImage (path, ProcessImageDownloadFinished));
	}

	private void ProcessImageDownloadFinished(Texture2D pTex)
	{
		if (pTex != null)
		{
			// Uses the whole texture, with the pivot at the bottom-left corner.
			mPlayerIcon.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector2.zero); 
		}

		// Added whether or not a texture arrived, so the icon is clickable even with its default
		// sprite.
		GameCommonIdButtonView buttonView = mPlayerIcon.gameObject.AddComponent<GameCommonIdButtonView>();
		buttonView.selfButtonId = GameButtonID.RankPlayerClick;
	}
}
