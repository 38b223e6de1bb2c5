/*
 * Walks the menu scenes through their buttons from a fresh title. Settings writes the new profile
 * and loads the map, Loading hands on to its target, and Success lists the achievements. Options
 * saves its choices and returns to the scene it came from, and the tests also cover credit
 * formatting and the online Options handshake. Results are read back with SaveLoad.Load, so each
 * check is on what reached the save file and not only on memory.
 */
using UnityEngine;
using Xunit;

// The menu scenes (jobs S1-S4) as the example's scenes join them.
public class MenuTests
{
	[Fact]
	public void SettingsStartLoadsMapWithTheChoicesInTheSavedProfile()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_playBtn");
		Host.Press("m_newBtn");
		// A new game opens Settings rather than the map.
		Assert.Equal("Settings", StandIn.LoadedScene);

		Host.Press("m_CtrlBtnSouth");		// computer -> human
		Host.Press("m_DiffBtnNorth");		// medium -> hard
		Host.Press("m_EnvBtnWeather");		// off
		Host.Press("m_EnvBtnMiniGames");	// off: fights resolved on the map
		Host.Press("m_TransitionBtn");
		Host.Press("m_HelpBtn");
		Host.Press("m_StartBtn");

		Assert.Equal("Map", StandIn.LoadedScene);
		// Start writes the choices into profile 0 before the Map scene loads.
		MapInfo saved = SaveLoad.Load().m_MapInfoArray[0];
		Assert.Equal(ControllerMode.Ctrl_P1, saved.NorthCtrl);
		Assert.Equal(ControllerMode.Ctrl_P1, saved.SouthCtrl);
		Assert.Equal(GameDifficulty.GDiff_Hard, saved.NorthDifficulty);
		// South keeps the default medium, since only North's difficulty was pressed.
		Assert.Equal(GameDifficulty.GDiff_Medium, saved.SouthDifficulty);
		Assert.Equal(0x1 | 0x4, saved.nEnvironmentMask);
		Assert.False(saved.IsMiniGamesPlay());
		Assert.False(saved.IsTransitionShow());
		// The help press also turns help off for the map.
		Assert.False(saved.IsHelpShow(SceneFrom.From_Map));
		Assert.Equal(MultiMode.Solo, saved.GetMultiMode());
	}

	[Fact]
	public void LoadingLoadsTheSceneTheTitleNamed()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_successBtn");
		Assert.Equal("Loading", StandIn.LoadedScene);

		// One frame is enough for Loading to load the scene it was asked for.
		StandIn.Frame();

		Assert.Equal("Success", StandIn.LoadedScene);
	}

	[Fact]
	public void SuccessShowsEveryAchievementUnlockedOrLocked()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton.Instance.AddAchievement(GameCenterAchievement.GC_GameWon, 1);
		Host.Press("m_successBtn");
		// Two frames let the Success scene build its items.
		StandIn.Frames(2);

		Object[] items = Object.FindObjectsOfType(typeof(SuccesItem));
		// There is one item for each value of the achievement enum, locked ones included.
		Assert.Equal(System.Enum.GetValues(typeof(GameCenterAchievement)).Length, items.Length);
		foreach (SuccesItem item in items)
		{
			// GC_GameWon is achievement 2.
			bool bUnlocked = item.m_StTitle.GetComponent<TranslationScript>().m_sTextID == "str_success_nas_title_02";
			// Unlocked and locked items show different frames of the same sprite.
			Assert.Equal(bUnlocked ? 1 : 29, item.m_Ps.CurAnimIndex);
		}

		Host.Press("m_BackBtn");
		Assert.Equal("Title", StandIn.LoadedScene);
	}

	[Fact]
	public void OptionsFromTitleSaveTheChoicesAndReturnToTitle()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_optionsBtn");
		Assert.Equal("Options", StandIn.LoadedScene);

		Host.Press("m_MusicBtn");
		Host.Press("m_SfxBtn");
		Host.Press("m_FullScreenBtn");
		Host.Press("m_HelpBtn");
		Host.Press("m_BackBtn");

		Assert.Equal("Title", StandIn.LoadedScene);
		OptionsInfo saved = SaveLoad.Load().m_OptionsInfo;
		// One press on each volume button lowers that volume to 0.75.
		Assert.Equal(0.75f, saved.fMusicVolume);
		Assert.Equal(0.75f, saved.fSfxVolume);
		Assert.True(saved.bFullScreen);
		Assert.True(Screen.fullScreen);
		foreach (MapInfo mapInfo in SaveLoad.Load().m_MapInfoArray)
		{
			// The help press clears help in every profile, not just the selected one.
			Assert.Equal(0, mapInfo.nHelpMask);
		}
		foreach (AudioSource src in GameSingleton.Instance.GetComponents<AudioSource>())
		{
			// Only the playing Amb4 clip is checked, and it takes the new music volume at once.
			if (src.isPlaying && src.clip.name == "Amb4") Assert.Equal(0.75f, src.volume);
		}
	}

	// An empty line between entries, a common separator, stays in the credits.
	[Fact]
	public void CreditsKeepAnEmptyLineBetweenEntries()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		// The credits resource is replaced before Options loads, so the scene reads this text.
		StandIn.RegisterResource("Texts/Credits_UK", new TextAsset("CREDITS\n#Music\nAnn\n\n%Art\nBob\nEND"));
		Host.Press("m_optionsBtn");
		StandIn.Frame();

		// The first and last lines are dropped, and # and % headings each take their own colour
		// followed by white, while the empty line stays.
		Assert.Equal(new Color(1.0f, 0.4f, 0.1f) + "Music" + Color.white + "\nAnn\n\n" + new Color(0.0f, 1.0f, 1.0f) + "Art" + Color.white + "\nBob\n",
			GameObject.Find("creditsText").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void OptionsOpenedFromTheMapReturnToTheMap()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		// With From_Options as the origin, Back loads the map instead of the title.
		GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Options;
		GameSingleton.Instance.LoadScene("Options");
		StandIn.Frame();

		Host.Press("m_BackBtn");

		Assert.Equal("Map", StandIn.LoadedScene);
		// The origin is still From_Options after Back.
		Assert.Equal(SceneFrom.From_Options, GameSingleton.Instance.gameContext.m_FromScene);
	}

	[Fact]
	public void OnlineOptionsWaitForBothBackPressesAndShareTheHelpChoice()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton gs = GameSingleton.Instance;
		gs.m_bIsOnlineGame = true;
		gs.m_bClientGame = true;
		gs.gameContext.m_FromScene = SceneFrom.From_Options;
		gs.LoadNetworkScene("Options");
		StandIn.Frames(12);	// the network load: the client's ready call enables back and help
		MNU_Options options = (MNU_Options)Object.FindObjectsOfType(typeof(MNU_Options))[0];

		Host.Press("m_BackBtn");
		Assert.Equal("Options", StandIn.LoadedScene);
		// A lone Back press shows the wait box and disables Back until the other player answers.
		Assert.True(options.m_MultiClickInfo.BoxGroup.active);
		Assert.False(options.m_BackBtn.controlIsEnabled);

		// The other player's calls, as NetworkOptInterface receives them.
		options.m_NetOpt.ShowHelpRPC(false);
		// The other player's help choice reaches this side's profile 5.
		Assert.Equal(0, gs.GetMapInfo(5).nHelpMask);
		options.m_NetOpt.SendBackPressRPC();

		// Both pressed: the options are saved; the server loads the map for both players.
		Assert.Equal(0, SaveLoad.Load().m_MapInfoArray[0].nHelpMask);
		StandIn.Frame();
		Assert.Equal("Options", StandIn.LoadedScene);
	}
}
