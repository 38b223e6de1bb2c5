using UnityEngine;
using Xunit;

public class ConflictTests
{
	// The end info MapSpec.CheckGameEnded leaves, then the Ending scene on a saved slot.
	static GameSingleton EndGame(MultiMode mode, bool bWin, int nMonths)
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton game = GameSingleton.Instance;
		MapInfo map = game.GetMapInfo();
		map.nDate = nMonths + 1;
		map.SetMultiMode(mode);
		map.SouthDifficulty = GameDifficulty.GDiff_Hard;
		game.gameContext.m_EndInfo.bIsWin = bWin;
		game.gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
		game.gameContext.m_EndInfo.Diff = GameDifficulty.GDiff_Medium;
		game.gameContext.m_EndInfo.nMonths = nMonths;
		StandIn.LoadScene("Ending");
		StandIn.Frame();
		return game;
	}

	[Fact]
	public void EndingAnimatesErasesTheSlotAndSkipsToTitle()
	{
		GameSingleton game = EndGame(MultiMode.Local, false, 8);
		Transform bird = GameObject.Find("BirdSprite(Clone)").transform;
		Vector3 vStart = bird.position;
		StandIn.Frames(15);
		Assert.NotEqual(vStart, bird.position);
		Assert.NotNull(GameObject.Find("NorthLoser(Clone)"));
		Assert.False(game.IsSavedGame());

		Host.Press("SkipButton");
		StandIn.Frame();
		Assert.Equal("Title", StandIn.LoadedScene);
		Host.StartTitle();
		Assert.False(GameSingleton.Instance.IsSavedGame());
		Assert.True(GameSingleton.Instance.saveData.m_AchievementInfo.m_ItemArray[(int)GameCenterAchievement.GC_HotseatPlayed].bUnlocked);
	}

	// The profile's mode and difficulties outlive the erase: a solo win against Hard counts as hard,
	// a hotseat game as hotseat.
	[Theory]
	[InlineData(MultiMode.Solo, true, 4, "GC_GameWon GC_HardGameWon GC_HardGameWonRow GC_NorthGameWon GC_DifficultyWon GC_SpeedWin")]
	[InlineData(MultiMode.Local, true, 9, "GC_NorthGameWon GC_HotseatPlayed")]
	[InlineData(MultiMode.Local, false, 4, "GC_HotseatPlayed")]
	public void AchievementsAreCountedFromTheProfileAfterTheErase(MultiMode mode, bool bWin, int nMonths, string sExpected)
	{
		GameSingleton game = EndGame(mode, bWin, nMonths);
		string sUnlocked = "";
		foreach (GameCenterAchievement ach in System.Enum.GetValues(typeof(GameCenterAchievement)))
		{
			if (game.saveData.m_AchievementInfo.m_ItemArray[(int)ach].bUnlocked) sUnlocked += " " + ach;
		}
		Assert.Equal(sExpected, sUnlocked.Trim());
	}
}
