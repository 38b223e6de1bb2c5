/*
 * Tests for the title menu, driven through Host: each test starts from a new save folder, starts
 * the title, presses buttons by their field names, then checks what HostScreen reports as shown,
 * the saved profile and map info, and the scene StandIn reports as loaded. To give a test stored
 * state, the save is edited and saved with SaveLoad.Save, and the title is then started again.
 */
using UnityEngine;
using Xunit;

public class TitleTests
{
	// A save whose profile 1 (slot B) holds a solo game (North against the computer) in June 1861, made by an earlier run.
	static MNU_Title StartWithSavedSlotB()
	{
		// The first start creates GameSingleton's save data to edit. The second start returns a
		// title built over the saved slot.
		Host.NewSaveFolder();
		Host.StartTitle();
		SaveData save = GameSingleton.Instance.saveData;
		// Index 1 is the profile that the solo flow reaches through m_profile2Btn.
		save.m_MapInfoArray[1].nDate = 6;
		save.m_MapInfoArray[1].sSaveDate = "12/14/2026 10:00:00";
		SaveLoad.Save(save);
		return Host.StartTitle();
	}

	static bool Shown(Component c)
	{
		// Checks visibility through HostScreen on the component's GameObject rather than through
		// the component itself.
		return HostScreen.OnScreen(c.gameObject);
	}

	[Fact]
	public void TitleStartMarksTheStoredProfileSlot()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		SaveData save = GameSingleton.Instance.saveData;
		save.m_OptionsInfo.nSelectedProfile = 1;
		SaveLoad.Save(save);

		// The stored profile is marked by its button being disabled, so with profile 1 stored only
		// m_profile2Btn is off.
		MNU_Title title = Host.StartTitle();

		Assert.True(title.m_profile1Btn.controlIsEnabled);
		Assert.False(title.m_profile2Btn.controlIsEnabled);
		Assert.True(title.m_profile3Btn.controlIsEnabled);
		// Reads the AudioSource just past the first AUDIO_SOURCE_COUNT sources on GameSingleton.
		Assert.Equal("Amb4", GameObject.Find("GameSingleton").GetComponents<AudioSource>()[GameSingleton.AUDIO_SOURCE_COUNT].clip.name);
	}

	[Fact]
	public void ChoosingASlotShowsItsSaveDateAndContinueOnlyWhenSaved()
	{
		MNU_Title title = StartWithSavedSlotB();
		Host.Press("m_playBtn");
		// Continue stays hidden until a slot is chosen.
		Assert.False(Shown(title.m_continueBtn));

		Host.Press("m_profile2Btn");

		Assert.False(title.m_profile2Btn.controlIsEnabled);
		Assert.Equal(1, GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile);
		Assert.Equal("12/14/2026 10:00:00", title.m_savedateLabel.Text);
		Assert.True(Shown(title.m_continueBtn));
		// Checks the frame shown by TacticPs for the slot's saved game.
		Assert.Equal(1, title.m_GameInfo.TacticPs.CurAnimIndex);
		// Each side's flag and army: the joining side (South) first, then the host's (North), both Medium.
		ServerItemList.NetSideInfo[] sides = title.m_GameInfo.SideInfoArray;
		Assert.True(Shown(sides[0].flag) && Shown(sides[1].Army));
		// The four frame indices are joined into one string so that a single assert compares them
		// all.
		Assert.Equal("1 4 0 1", sides[0].flag.CurAnimIndex + " " + sides[0].Army.CurAnimIndex + " " + sides[1].flag.CurAnimIndex + " " + sides[1].Army.CurAnimIndex);
		Host.Press("m_profile3Btn");
		// Slot C was never saved, so choosing it clears the label and hides Continue again.
		Assert.Equal("", title.m_savedateLabel.Text);
		Assert.False(Shown(title.m_continueBtn));
	}

	[Fact]
	public void NewGameOnAnEmptySoloSlotResetsItAndLoadsSettings()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_playBtn");
		Host.Press("m_profile3Btn");
		// An empty slot skips the confirm panel and goes straight to Settings with nDate reset to
		// 0.
		Host.Press("m_newBtn");

		Assert.Equal("Settings", StandIn.LoadedScene);
		MapInfo info = GameSingleton.Instance.GetMapInfo();
		Assert.Equal(2, GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile);
		Assert.Equal(MultiMode.Solo, info.GetMultiMode());
		Assert.Equal(0, info.nDate);
		Assert.Equal(SceneFrom.From_Menu, GameSingleton.Instance.gameContext.m_FromScene);
	}

	[Fact]
	public void NewGameOnAUsedSlotAsksFirst()
	{
		MNU_Title title = StartWithSavedSlotB();
		Host.Press("m_playBtn");
		Host.Press("m_profile2Btn");
		Host.Press("m_newBtn");
		Assert.True(Shown(title.m_confirmPanel));
		Assert.False(Shown(title.m_popupPanel));

		// Cancel returns to the slot popup and leaves the saved date of 6 in place. Only
		// validating resets the slot and loads Settings.
		Host.Press("m_confirmCancelBtn");
		Assert.True(Shown(title.m_popupPanel));
		Assert.Equal(6, GameSingleton.Instance.GetMapInfo().nDate);

		Host.Press("m_newBtn");
		Host.Press("m_confirmValidateBtn");
		Assert.Equal("Settings", StandIn.LoadedScene);
		Assert.Equal(0, GameSingleton.Instance.GetMapInfo(1).nDate);
	}

	[Fact]
	public void ContinueASavedSlotLoadsTheMap()
	{
		StartWithSavedSlotB();
		Host.Press("m_playBtn");
		Host.Press("m_profile2Btn");
		Host.Press("m_continueBtn");

		Assert.Equal("Map", StandIn.LoadedScene);
		// Continue keeps the slot's saved data and starts the game context at date 0.
		Assert.Equal(0, GameSingleton.Instance.gameContext.m_nStartDate);
	}

	[Fact]
	public void MultiplayerFlowUsesProfiles3To5AndAsksTheMode()
	{
		Host.NewSaveFolder();
		MNU_Title title = Host.StartTitle();
		Host.Press("m_OnlineBtn");
		Assert.True(Shown(title.m_OnlineJoinBtn));
		// In the online flow the same button selects profile 4, which is 3 above the solo flow's
		// profile 1.
		Host.Press("m_profile2Btn");
		Assert.Equal(4, GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile);
		Host.Press("m_newBtn");
		// The mode panel opens even on an empty slot.
		Assert.True(Shown(title.m_MultiPanel));

		Host.Press("m_MulticancelBtn");
		Assert.False(Shown(title.m_MultiPanel));
		Assert.True(Shown(title.m_popupPanel));

		Host.Press("m_newBtn");
		Host.Press("m_MultiHotseatBtn");
		Assert.Equal("Settings", StandIn.LoadedScene);
		Assert.Equal(MultiMode.Local, GameSingleton.Instance.GetMapInfo(4).GetMultiMode());
	}

	[Fact]
	public void SuccessOptionsAndQuitButtons()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_successBtn");
		Assert.Equal("Success", GameSingleton.Instance.sNextScene);
		Assert.NotEqual("Title", StandIn.LoadedScene);

		// Each button leaves the title, so the title is started again before the next press.
		Host.StartTitle();
		Host.Press("m_optionsBtn");
		Assert.Equal("Options", StandIn.LoadedScene);

		Host.StartTitle();
		Host.Press("m_quitBtn");
		Assert.True(StandIn.QuitRequested);
	}

	[Fact]
	public void BackKeyRunsTheScreensBackHandler()
	{
		Host.NewSaveFolder();
		MNU_Title title = Host.StartTitle();
		Host.Press("m_playBtn");
		StandIn.SetKey(KeyCode.Escape);
		StandIn.Frame();
		// The first Escape only closes the popup. The key is set again before the second frame,
		// which quits because no panel is open.
		Assert.False(Shown(title.m_popupPanel));
		Assert.False(StandIn.QuitRequested);
		StandIn.SetKey(KeyCode.Escape);
		StandIn.Frame();
		Assert.True(StandIn.QuitRequested);
	}
}
