/*
 * Writes the current master or deputy property from GameData into this object's Text once at
 * Start, as isMaster selects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class GamePhonePropertyTextView : GameView
	{
		public bool isMaster = true;


		[Inject]
		public GameData gameData { get; set; }

		void Start()
		{
			if (isMaster)
			{
				transform.GetComponent<Text>().text = gameData.CurMasterProperty;
			}
			else
			{
				transform.GetComponent<Text>().text = gameData.CurDeputyProperty;
			}
		}
	}
}
