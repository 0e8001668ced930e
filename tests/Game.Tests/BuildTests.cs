using TabTale;
using TabTale.Zenmenia;
using Xunit;

namespace Game.Tests
{
	public class BuildTests
	{
		[Fact]
		public void FirstEnteredScenesAreRecordedAndSurviveANewModel()
		{
			Play.NewDataFolder();
			var model = new GameRecordStateModel();
			Assert.True(model.firstEnterScene(GameSceneId.Map));
			model.SetFirstEnteredScene(GameSceneId.Map);
			model.fansValue = 42;
			Assert.False(model.firstEnterScene(GameSceneId.Map));
			Assert.True(model.firstEnterScene(GameSceneId.Spa));

			var reloaded = new GameRecordStateModel();
			Assert.False(reloaded.firstEnterScene(GameSceneId.Map));
			Assert.Equal(42, reloaded.fansValue);

			reloaded.SetFirstEnteredScene(GameSceneId.Map, true);
			Assert.True(new GameRecordStateModel().firstEnterScene(GameSceneId.Map));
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
