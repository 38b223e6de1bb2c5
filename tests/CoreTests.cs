/*
 * Exercises the game singleton directly after a fresh title start: profile saving and reloading,
 * gold for each side, sound channels and music ducking, popup button delegates, default settings
 * and achievement counting. Each test starts the title in a new save folder, so nothing one test
 * writes is read by another. A second StartTitle in the same test reloads from that folder and
 * stands for a later run.
 */
using UnityEngine;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// Clears the save folder before the title starts, so each test sees a first run, and returns
	/// the instance the title created.
	/// </summary>
	static GameSingleton StartGame()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		return GameSingleton.Instance;
	}

	[Fact]
	public void ProfilesAreKeptAcrossRunsAndANewGameResetsOnlyItsOwn()
	{
		GameSingleton game = StartGame();
		game.saveData.m_OptionsInfo.nSelectedProfile = 5;
		game.GetMapInfo(5).nDate = 9;
		game.GetMapInfo(5).SetMultiMode(MultiMode.Online);
		game.GetMapInfo(2).nDate = 4;
		// Only what Save writes here is expected to survive the second StartTitle below.
		game.Save(true);

		Host.StartTitle();
		// The instance is read again after the restart instead of reusing the earlier reference.
		game = GameSingleton.Instance;
		Assert.Equal(5, game.saveData.m_OptionsInfo.nSelectedProfile);
		// There are six entries, so profile indices run 0 to 5 and 5 is the last.
		Assert.Equal(6, game.saveData.m_MapInfoArray.Length);
		Assert.True(game.IsSavedGame());
		Assert.False(string.IsNullOrEmpty(game.GetMapInfo().sSaveDate));
		Assert.Equal(MultiMode.Online, game.GetMapInfo(5).GetMultiMode());

		// SetNewGame clears the saved-game state of the selected profile only: profile 5 keeps its
		// multi mode and profile 2 keeps its date of 4.
		game.SetNewGame();
		Assert.False(game.IsSavedGame());
		Assert.Equal(MultiMode.Online, game.GetMapInfo(5).GetMultiMode());
		Assert.Equal(4, game.GetMapInfo(2).nDate);
	}

	[Fact]
	public void GoldIsSpentOnlyWhenTheSideHasEnough()
	{
		GameSingleton game = StartGame();
		game.GetMapInfo().nNorthGold = 3;
		game.GetMapInfo().nSouthGold = 10;

		// Spending 5 from 3 fails and leaves the 3 untouched, while spending exactly the 10 held
		// succeeds and leaves 0, so the check is "at least the amount".
		Assert.False(game.SpendArmyMoney(ARMY_SIDE.AS_North, 5));
		Assert.Equal(3, game.GetArmyMoney(ARMY_SIDE.AS_North));
		Assert.True(game.SpendArmyMoney(ARMY_SIDE.AS_South, 10));
		Assert.Equal(0, game.GetArmyMoney(ARMY_SIDE.AS_South));
		game.GainArmyMoney(ARMY_SIDE.AS_North, 4);
		Assert.Equal(7, game.GetArmyMoney(ARMY_SIDE.AS_North));
		Assert.Equal(0, game.GetArmyMoney(ARMY_SIDE.AS_South));
	}

	[Fact]
	public void SoundUsesTenChannelsAndDucksTheMusic()
	{
		GameSingleton game = StartGame();
		// The music source is the component right after the sfx channels, at index
		// AUDIO_SOURCE_COUNT.
		AudioSource music = game.GetComponents<AudioSource>()[GameSingleton.AUDIO_SOURCE_COUNT];
		AudioClip clip = game.AssetHolder.MapSfxArray[0];
		game.saveData.m_OptionsInfo.fSfxVolume = 0.6f;
		for (int i = 0; i < GameSingleton.AUDIO_SOURCE_COUNT; i++)
		{
			// Each call takes the lowest free channel and returns its index, so the loop fills the
			// channels in order 0, 1, 2 and so on.
			Assert.Equal(i, game.PlaySfx(clip, true));
		}
		// With every channel busy and false passed, no channel is taken and -1 comes back.
		Assert.Equal(-1, game.PlaySfx(clip, false));
		Assert.Equal(0.6f, game.GetComponents<AudioSource>()[3].volume);
		game.StopSfx(3);
		Assert.False(game.IsChannelPlaying(3));
		// Stopping channel 3 frees it, and as the lowest free channel it is the next one handed
		// out.
		Assert.Equal(3, game.PlaySfx(clip, false));

		game.SetMusicVolume(0.9f);
		game.MuteAmb();
		// MuteAmb lowers the music to 0.2 rather than to zero, and UnMuteAmb restores the 0.9 set
		// just before.
		Assert.Equal(0.2f, music.volume, 3);
		game.UnMuteAmb();
		Assert.Equal(0.9f, music.volume, 3);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void PopupsRunTheDelegateOfTheButtonPressed()
	{
		GameSingleton game = StartGame();
		string sPressed = null;
		game.ShowYesNoPopup(true, "Leave the war?", delegate { sPressed = "yes"; }, delegate { sPressed = "no"; });
		StandIn.Frame();
		Assert.Equal("Leave the war?", game.infoPopup.m_InfoText.Text);
		// Cancel runs the second delegate given to ShowYesNoPopup.
		Host.Press("m_CancelButton");
		Assert.Equal("no", sPressed);

		game.ShowInfoText(true, delegate { sPressed = "ok"; }, "Turn over", false);
		StandIn.Frame();
		// With its last argument false, the info popup shows only its OK button.
		Assert.False(HostScreen.OnScreen(game.infoPopup.m_CancelButton.gameObject));
		Host.Press("m_PopupButton");
		Assert.Equal("ok", sPressed);
		GameSingleton.OnClosePopup();
		Assert.False(game.IsInfoPopupOpen());

		game.ShowHelp(true, SceneFrom.From_Menu, delegate { sPressed = "help"; }, true);
		// The quit delegate is replaced after ShowHelp so that its press can be told apart from
		// the OK delegate.
		game.helpPopup.m_OnQuitDlg = delegate { sPressed = "quit"; };
		StandIn.Frame();
		Host.Press("m_QuitButton");
		Assert.Equal("quit", sPressed);
		Assert.False(game.helpPopup.gameObject.active);
		// False as the last argument hides the quit button, which leaves OK to run the delegate
		// given to ShowHelp.
		game.ShowHelp(true, SceneFrom.From_Menu, delegate { sPressed = "help"; }, false);
		StandIn.Frame();
		Assert.False(HostScreen.OnScreen(game.helpPopup.m_QuitButton.gameObject));
		Host.Press("m_OkButton");
		Assert.Equal("help", sPressed);
	}

	[Fact]
	public void HiddenSettingsAndLanguagesLeaveTheDefaults()
	{
		GameSingleton game = StartGame();
		Assert.False(game.m_GameSetting.bIsSplash);
		Assert.False(game.m_GameSetting.bIsDebugMenu);
		// No language is loaded, so string lookups come back empty.
		Assert.Equal(0, LangManager.GetLanguageCount());
		Assert.Equal(string.Empty, LangManager.GetInstance().GetString("str_profiles_empty_game"));
	}

	[Fact]
	public void AchievementsAreCountedAndKeptInTheSave()
	{
		GameSingleton game = StartGame();
		game.AddAchievement(GameCenterAchievement.GC_GameWon, 1);
		game.AddAchievement(GameCenterAchievement.GC_GameWon, 1);
		// DifficultyWon treats the value as a bit index: 0 and 5 set bits worth 1 and 32, which
		// makes 33 in all.
		game.AddAchievement(GameCenterAchievement.GC_DifficultyWon, 0);
		game.AddAchievement(GameCenterAchievement.GC_DifficultyWon, 5);
		game.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, 1);
		game.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, 1);
		// The expected 0 after two +1 calls shows that -1 clears the row rather than taking one
		// off.
		game.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, -1);
		game.Save(false);

		Host.StartTitle();
		AchievementItem[] items = GameSingleton.Instance.saveData.m_AchievementInfo.m_ItemArray;
		Assert.Equal(2, items[(int)GameCenterAchievement.GC_GameWon].nValue);
		Assert.True(items[(int)GameCenterAchievement.GC_GameWon].bUnlocked);
		Assert.False(string.IsNullOrEmpty(items[(int)GameCenterAchievement.GC_GameWon].sDate));
		Assert.Equal(1 | (1 << 5), items[(int)GameCenterAchievement.GC_DifficultyWon].nValue);
		Assert.Equal(0, items[(int)GameCenterAchievement.GC_HardGameWonRow].nValue);
		// An achievement that was never added stays locked.
		Assert.False(items[(int)GameCenterAchievement.GC_SpeedWin].bUnlocked);
	}
}
