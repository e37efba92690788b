// GameManager: the saved state across a restart, the recent-slide rules and the Reversi level a
// tile is served.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameManagerTests : IDisposable
{
	public GameManagerTests() { Engine.Reachability = NetworkReachability.NotReachable; }
	public void Dispose() { Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

	[Fact]
	public void SavedStateSurvivesARestartAndResetStartsOver()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Play.Boot("Start", data);
		GameManager gm = GameManager.instance;
		gm.world[2, 3] = 4;
		gm.potions[1] = 7;
		gm.AddZooniverseRecentSlides("U-01210-z1", 5);
		Play.Do("quit");

		Play.Boot("Start", data);
		gm = GameManager.instance;
		Assert.Equal(4, gm.world[2, 3]);
		Assert.Equal(7, gm.potions[1]);
		Assert.Equal("U-01210-z1,", gm.GetzooniverseRecentSlides(5));

		gm.ResetPrefs();
		Play.Boot("Start", data);
		gm = GameManager.instance;
		Assert.Equal(-1, gm.world[2, 3]);
		Assert.Equal(0, gm.potions[1]);
		Assert.Equal("", gm.GetzooniverseRecentSlides(5));
	}

	[Fact]
	public void RecentSlidesAreAddedUpdatedAndRemovedByStatus()
	{
		Play.Boot("Start");
		GameManager gm = GameManager.instance;
		gm.AddZooniverseRecentSlides("U-01210-z1", 3);
		gm.AddZooniverseRecentSlides("U-00000-z2", 3);
		gm.AddZooniverseRecentSlides("B-11111-z3", 4);
		Assert.True(gm.AreSlideRewardChecksPendingOnAnyTile());

		gm.UpdateZooniverseRecentSlide("N-01210-z1", 3);
		gm.UpdateZooniverseRecentSlide("R-00000-z2", 3);
		Assert.Equal("N-01210-z1,R-00000-z2,", gm.GetzooniverseRecentSlides(3));
		Assert.False(gm.AreSlideRewardChecksPendingOnAnyTile());

		gm.RemoveRecentSlidesForTileWithRewardStatus(3, "R");
		gm.RemoveAllRecentSlidesWithRewardStatus("B");
		Assert.Equal("N-01210-z1,", gm.GetzooniverseRecentSlides(3));
		Assert.Equal("", gm.GetzooniverseRecentSlides(4));
	}

	[Fact]
	public void ATileKeepsALostLevelAndTheProgressMovesOnWithAWin()
	{
		Play.Boot("Start");
		GameManager gm = GameManager.instance;
		gm.activeTile = new int[] {2, 3};
		gm.CalculateReversiLevel();
		gm.GoToReversiScene();
		Assert.Equal(-1, gm.GetReversiServedLevel());
		gm.IncrementLevelProgressFromReversi();	// after each tutorial level
		gm.IncrementLevelProgressFromReversi();
		Assert.Equal(1, gm.GetReversiServedLevel());

		// Level 1 lost: the tile holds it, another tile is offered it fresh.
		Assert.Equal(new int[] {1, 1}, gm.getNextReversiLevelIDForTile(2, 3));
		Assert.Equal(new int[] {1, 0}, gm.getNextReversiLevelIDForTile(0, 0));

		// Then won on that tile.
		gm.CalculateReversiLevel();
		gm.ClearReversiReservedTile();
		Assert.Equal(new int[] {2, 0}, gm.getNextReversiLevelIDForTile(2, 3));

		// After the last level file the progress starts again at level 1.
		gm.SetreversiLevelToServe(5);
		gm.ClearReversiReservedTile();
		Assert.Equal(new int[] {1, 0}, gm.getNextReversiLevelIDForTile(2, 3));
	}
}
