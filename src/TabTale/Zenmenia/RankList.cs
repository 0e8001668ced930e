namespace TabTale.Zenmenia
{
	/// <summary>
	/// One row of the fans leaderboard.
	/// </summary>
	public class RankList
	{
		public string playerName;
		public int playerShowTimes;
		public int playerFans;
		public bool isMy;

		public RankList(string pPlayerName, int pPlayerShowTimes, int pPlayerFans, bool pIsMy)
		{
			playerName = pPlayerName;
			playerShowTimes = pPlayerShowTimes;
			playerFans = pPlayerFans;
			isMy = pIsMy;
		}
	}
}
