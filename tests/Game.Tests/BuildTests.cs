/*
 * Checks, on a fresh data folder, that GameRecordStateModel treats each scene as first-entered
 * until SetFirstEnteredScene records that scene, and that passing true to it makes the scene count
 * as first-entered again.
 */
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
	}
}
