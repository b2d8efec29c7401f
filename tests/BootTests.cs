using Xunit;

public class BootTests
{
	// J01: the loader logs, and three seconds later the menu loads; aa has booted.
	[Fact]
	public void LoaderLoadsMenuAfterThreeSeconds()
	{
		var game = new GameRun();
		Assert.True(game.Logged("loader.Start Loading game..."));
		game.Run("wait 2.8");
		Assert.Equal("loader", UnityEngine.Application.loadedLevelName);
		game.Run("wait 0.4");
		Assert.Equal("menu", UnityEngine.Application.loadedLevelName);
		Assert.Equal(1, aa.instance.bootsequence);
		Assert.True(game.Logged(">>menu.bootcomplete"));
		game.Clean();
	}
}
