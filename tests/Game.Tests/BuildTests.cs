using TabTale;
using TabTale.Zenmenia;
using Xunit;

namespace Game.Tests
{
	public class BuildTests
	{
		[Fact]
		public void FirstEnteredScenesAreRecordedAndCanBeCleared()
		{
			Play.NewDataFolder();
			var model = new GameRecordStateModel();
			Assert.True(model.firstEnterScene(GameSceneId.Map));
			model.SetFirstEnteredScene(GameSceneId.Map);
			Assert.False(model.firstEnterScene(GameSceneId.Map));
			Assert.True(model.firstEnterScene(GameSceneId.Spa));

			model.SetFirstEnteredScene(GameSceneId.Map, true);
			Assert.True(model.firstEnterScene(GameSceneId.Map));
		}

		[Fact]
		public void SavedRecordSurvivesANewModel()
		{
			Play.NewDataFolder();
			var model = new GameRecordStateModel();
			model.SetFirstEnteredScene(GameSceneId.Dress);
			model.fansValue = 42;
			model.SetBool("RankBar", true);

			var reloaded = new GameRecordStateModel();
			Assert.False(reloaded.firstEnterScene(GameSceneId.Dress));
			Assert.Equal(42, reloaded.fansValue);
			Assert.True(reloaded.GetBool("RankBar"));
		}

		[Fact]
		public void MyStatusSignalOpensTheRankAndVideoPopups()
		{
			Play.Start();
			Play.Get<GameLoadMyStatusSignal>().Dispatch(MyStatusType.Rank);
			Assert.NotNull(Play.Find("RankBackground(Clone)").GetComponent<AppModalView>());
			Play.Get<GameLoadMyStatusSignal>().Dispatch(MyStatusType.Video);
			Assert.NotNull(Play.Find("VideoBackground(Clone)"));
		}
	}
}
