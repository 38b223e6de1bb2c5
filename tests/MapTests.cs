/*
 * Plays the campaign map through its UI from a new game with both sides human, tapping countries
 * and pressing buttons. It then checks MapInfo, the save file and the texts on screen. Some tests
 * call MapSpec, SaveData, ShopPopup and the computer controller directly, reaching private fields
 * and methods by reflection to set a raid target or a starting country. Country ids are indices
 * into the map, and the names used in comments, such as Illinois for 1, come from what the tests
 * read back. The helpers wait frame by frame, so each test runs the map's real turn sequence.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The campaign map (jobs M1-M6, M10-M13, M15) as the example's Map scene joins it, both sides human.
public class MapTests
{
	/// <summary>
	/// Both properties read the singleton on every use, so they follow whichever instance and
	/// profile are current after a restart.
	/// </summary>
	static GameSingleton Game { get { return GameSingleton.Instance; } }
	static MapInfo Info { get { return Game.GetMapInfo(); } }

	// Title, new game, Settings with South human too (or left to the computer), the map's help and intro.
	static MapSpec StartMap(bool bSouthHuman = true)
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Host.Press("m_playBtn");
		Host.Press("m_newBtn");
		if (bSouthHuman) Host.Press("m_CtrlBtnSouth");
		Host.Press("m_StartBtn");
		// Three frames let the Map scene load before its help (OK) and its intro (popup button)
		// are closed.
		StandIn.Frames(3);
		Host.Press("m_OkButton");
		Host.Press("m_PopupButton");
		// The map is looked up only after loading, because it lives in the new scene.
		return (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
	}

	// Frames until the side to play may select an army.
	static void WaitSelect(MapSpec map)
	{
		// This waits at most 3000 frames. The skip button is enabled only once the side to play
		// has control, so the assert below catches a turn that never hands over.
		for (int i = 0; i < 3000 && !(map.GetTurnStep() == MapTurnStep.Step_SelectArmy && map.m_SkipButton.controlIsEnabled); i++) StandIn.Frame();
		Assert.True(map.m_SkipButton.controlIsEnabled);
		// One extra frame passes before the test's first input.
		StandIn.Frame();
	}

	static void Tap(Vector2 v)
	{
		// Country pivots are relative to the screen centre, so 512 and 384 are added to turn them
		// into mouse coordinates.
		StandIn.SetMouse(new Vector3(v.x + 512, v.y + 384, 0), true, true, true);
		StandIn.Frame();
	}

	static void TapCountry(MapSpec map, int nId)
	{
		Tap(map.GetCountry(nId).m_Infos.m_vPivot);
	}

	static int Soldiers()
	{
		int n = 0;
		// Counts every army on the map, of both sides.
		foreach (ArmyInfo info in Info.ArmyArray) n += info.GetSoldiersCount();
		return n;
	}

	[Fact]
	public void ANewGameStartsIn1861AndASecondRunContinuesTheSavedTurn()
	{
		MapSpec map = StartMap();
		Assert.Equal("April 1861", GameObject.Find("m_DateText").GetComponent<SpriteText>().Text);
		Assert.Equal(6, Info.ArmyArray.Length);
		Assert.Equal(ARMY_SIDE.AS_South, map.GetCountry(7).m_Infos.m_ArmySide);
		WaitSelect(map);
		TapCountry(map, 1);
		TapCountry(map, 5);
		StandIn.Frames(30);
		// Skipping ends North's turn, and the move is saved with it; the second run below reads
		// that save.
		Host.Press("m_SkipButton");
		WaitSelect(map);

		Host.StartTitle();
		Host.Press("m_playBtn");
		// Continue reloads the saved profile rather than starting over, so it is South's turn and
		// country 5 is North's.
		Host.Press("m_continueBtn");
		StandIn.Frames(2);
		map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		Assert.Equal(ARMY_SIDE.AS_South, Game.GetSideTurn());
		Assert.Equal(ARMY_SIDE.AS_North, map.GetCountry(5).m_Infos.m_ArmySide);
		Assert.Equal(ARMY_SIDE.AS_North, Info.GetArmyOnMapId(5));
	}

	[Fact]
	public void AMoveCapturesAnEmptyNeighbourAndAMergeIsConfirmedFirst()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		TapCountry(map, 1);
		// Tapping one of your own armies moves on to choosing its destination.
		Assert.Equal(MapTurnStep.Step_SelectMove, map.GetTurnStep());
		TapCountry(map, 5);
		StandIn.Frames(30);
		Assert.Equal(ARMY_SIDE.AS_North, Info.GetCountrySide(5));
		// The army that moved is flagged as having played this turn.
		Assert.True(Info.ArmyArray[0].bAlreadyPlay);

		TapCountry(map, 3);
		TapCountry(map, 2);
		// Moving onto an allied army asks for confirmation before the merge.
		Assert.True(Game.IsInfoPopupOpen());
		Host.Press("m_PopupButton");
		StandIn.Frames(30);
		// The merge leaves one army fewer: 5 of the starting 6.
		Assert.Equal(5, Info.ArmyArray.Length);
		ArmyInfo merged = Info.ArmyArray[Info.GetArmyId(2)];
		Assert.Equal(22, merged.GetSoldiersCount());
		Assert.True(merged.bAlreadyPlay);
		Assert.Equal(1, merged.GetArmySize());
	}

	[Fact]
	public void TrainsOnFullyOwnedLinesBankOneGoldPerStation()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		// North starts with 10 gold and gets 2 at its first turn, while South gets 3 at its own;
		// the gold label shows the new total.
		Assert.Equal(10 + 2, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		Host.Press("m_SkipButton");
		WaitSelect(map);
		Assert.Equal(10 + 3, Game.GetArmyMoney(ARMY_SIDE.AS_South));
		Assert.Equal("13", GameObject.Find("m_GoldSouth").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void TheStormHoldsTheArmyUnderItAndMovesToANeighbour()
	{
		MapSpec map = StartMap();
		// SetWeather(1) puts the storm on country 1, so army 0 there counts as already played and
		// a tap on it does not select it.
		map.SetWeather(1);
		WaitSelect(map);
		Assert.True(Info.ArmyArray[0].bAlreadyPlay);
		TapCountry(map, 1);
		Assert.Equal(MapTurnStep.Step_SelectArmy, map.GetTurnStep());

		Host.Press("m_SkipButton");
		WaitSelect(map);
		// At the end of the turn the storm moves to one of country 1's neighbours: 0, 2 or 5.
		Assert.Contains(Info.nMeteoMapId, new int[] { 0, 2, 5 });
	}

	[Fact]
	public void EventsStrikeAtTheEndOfSouthsTurnThenTheDateAdvances()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		Host.Press("m_SkipButton");
		WaitSelect(map);
		// The soldiers are counted during South's first turn, before the events at its end.
		int nSoldiers = Soldiers();
		Assert.Equal("April 1861", GameObject.Find("m_DateText").GetComponent<SpriteText>().Text);
		Host.Press("m_SkipButton");
		WaitSelect(map);
		// The reinforcement lands on an owned country; no army stands where the raids strike.
		Assert.Equal(nSoldiers + 11, Soldiers());
		// The date rises from 4 (April) to 5 (May) and is already written to the save file.
		Assert.Equal(5, SaveLoad.Load().m_MapInfoArray[0].nDate);
		Assert.Equal("May 1861", GameObject.Find("m_DateText").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void TheMenuPausesResumesAndQuitsWithASave()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		Host.Press("m_MenuButton");
		// With the menu open, map taps are ignored and the step stays at army selection.
		TapCountry(map, 1);
		Assert.Equal(MapTurnStep.Step_SelectArmy, map.GetTurnStep());
		Host.Press("m_ResumeBtn");
		TapCountry(map, 1);
		Assert.Equal(MapTurnStep.Step_SelectMove, map.GetTurnStep());

		Host.Press("m_MenuButton");
		Host.Press("m_QuitBtn");
		Assert.Equal("Title", StandIn.LoadedScene);
		// Quitting saves the game: North's 12 gold, 10 plus the first turn's 2, is in the file.
		Assert.Equal(12, SaveLoad.Load().m_MapInfoArray[0].nNorthGold);
	}

	[Fact]
	public void ZoomAndPanScaleTheMapAndTapsStillLandOnTheirCountry()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		StandIn.SetKey(KeyCode.KeypadPlus);
		StandIn.Frame();
		StandIn.SetKey(KeyCode.DownArrow);
		StandIn.Frame();
		// One KeypadPlus press zooms to 1.25, and the DownArrow press pans.
		Assert.Equal(1.25f, map.BackGroundMap.transform.localScale.x);
		// The pan stops where the map's edge would come on screen.
		Assert.Equal(-96f, map.BackGroundMap.transform.localPosition.y);
		Vector2 vPivot = map.GetCountry(1).m_Infos.m_vPivot;
		// A country's screen point is its pivot times the zoom plus the pan offset, here pivot *
		// 1.25 + (0, -96).
		Tap(vPivot * 1.25f + new Vector2(0, -96));
		Assert.Equal(MapTurnStep.Step_SelectMove, map.GetTurnStep());
		Assert.Equal("Illinois", GameObject.Find("m_NameText").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void TheBoardSavesTheMapsCountries()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		Scenes.Board("maptest");
		// The file is read and deleted before the asserts, so it is removed even when one of them
		// fails.
		string sText = File.ReadAllText("MapEditor/maptest.xml");
		File.Delete("MapEditor/maptest.xml");
		// Splitting on the element name gives one more part than there are COUNTRY elements.
		Assert.Equal(12, sText.Split("<COUNTRY").Length - 1);
		Assert.Contains("name=\"Georgia\" x=\"300\" y=\"-180\" w=\"200\" h=\"180\" neighbours=\"7,10\"", sText);
	}

	[Fact]
	public void AMoveMergesIntoTheAllyAndReturnsItsIndexBeforeRemoval()
	{
		StartMap();
		SaveData sd = Game.saveData;
		// Ally (index 1, Ohio) after the mover (0, Illinois): the mover keeps index 0.
		int nId = 0;
		// The return value is the ally's index before removal, and nId holds the mover's index
		// after it.
		Assert.Equal(1, sd.UpdateMapArmy(ref nId, 2, true));
		Assert.Equal(0, nId);
		Assert.Equal(2, Info.ArmyArray[0].nMapId);
		// Ally (0, Ohio) before the mover (1, Pennsylvania): the mover moves down to 0.
		nId = 1;
		// Removing index 0 shifts the mover down from 1 to 0, and nId then holds 0.
		Assert.Equal(0, sd.UpdateMapArmy(ref nId, 2, true));
		Assert.Equal(0, nId);
		// North's three starting armies are now one army holding their summed units.
		Assert.Equal(new int[] { 6, 9, 18 }, new int[] { Info.ArmyArray[0].nArt, Info.ArmyArray[0].nCav, Info.ArmyArray[0].nInf });
		Assert.Equal(1, Info.GetBigArmyCount(ARMY_SIDE.AS_North));
		nId = 1;
		// Moving to the empty country 5 with false merges nothing, returns -1 and marks the mover
		// as played.
		Assert.Equal(-1, sd.UpdateMapArmy(ref nId, 5, false));
		Assert.True(Info.ArmyArray[1].bAlreadyPlay);

		// Changing the side to play clears every army's played flag.
		sd.SetTurnSide(ARMY_SIDE.AS_South);
		Assert.Equal(ARMY_SIDE.AS_South, Info.nSideTurn);
		Assert.DoesNotContain(Info.ArmyArray, a => a.bAlreadyPlay);
	}

	[Fact]
	public void LoadFileSetsTheStartAndKeepsTheSettings()
	{
		StartMap();
		Info.SouthDifficulty = GameDifficulty.GDiff_Hard;
		Info.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella, 1);
		// LoadFile resets the date, the storm and the bonuses from the file, while the difficulty
		// chosen for the profile survives.
		Info.LoadFile("Map/MapSave_1861");
		Assert.Equal(4, Info.nDate);
		Assert.Equal(-1, Info.nMeteoMapId);
		Assert.Equal(0, Info.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));
		Assert.Equal(GameDifficulty.GDiff_Hard, Info.SouthDifficulty);
		Assert.Equal(10, Info.OccupiedCountryList.Count);
		// Every army stands on a country held by its own side.
		foreach (ArmyInfo army in Info.ArmyArray) Assert.Equal(army.nSide, Info.GetCountrySide(army.nMapId));
	}

	[Fact]
	public void RaidsCostABattlesWorthUnlessProtectedAndReinforcementsCapAtThree()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		// The raid target is private, so it is set by reflection to aim the raid at a chosen
		// country.
		FieldInfo target = typeof(MapSpec).GetField("m_nEventMapId", BindingFlags.NonPublic | BindingFlags.Instance);
		target.SetValue(map, 1);
		map.ResolveEventAttack();
		// An unprotected raid on country 1 removes its army entirely.
		Assert.Equal(-1, Info.GetArmyId(1));
		Info.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect, 1);
		target.SetValue(map, 2);
		map.ResolveEventAttack();
		// The protection bonus spares army 2's 11 soldiers and is used up by that one raid.
		Assert.Equal(11, Info.ArmyArray[Info.GetArmyId(2)].GetSoldiersCount());
		Assert.Equal(0, Info.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect));
		// Three reinforcements on the 11-soldier army leave 33 soldiers.
		for (int i = 0; i < 3; i++) map.ResolveRenfort();
		Assert.Equal(33, Info.ArmyArray[Info.GetArmyId(2)].GetSoldiersCount());
		target.SetValue(map, 1);
		map.ResolveRenfort();
		// On country 1, which the raid emptied, a reinforcement places a new North army.
		Assert.Equal(ARMY_SIDE.AS_North, Info.GetArmyOnMapId(1));
	}

	[Fact]
	public void TheShopSellsANewUnitPlacedOnAnOwnedEmptyCountry()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		Host.Press("m_ShopButton");
		Host.Press("m_ItemNewUnit");
		// The new unit takes 5 of North's 12 gold at once, before it is placed.
		Assert.Equal(12 - 5, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		Host.Press("m_PopupButton");
		TapCountry(map, 0);
		Assert.Equal(ARMY_SIDE.AS_North, Info.GetArmyOnMapId(0));
		Assert.Equal(7, Info.ArmyArray.Length);
		Host.Press("m_ShopButton");
		// Once bought, the new unit is disabled in the shop.
		Assert.False(GameObject.Find("m_ItemNewUnit").GetComponent<UIButton>().controlIsEnabled);
	}

	[Fact]
	public void AnItemIsSoldOnlyInStockAndForItsPrice()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		ShopPopup shop = map.GetShopPopup();
		Info.nNorthGold = 4;
		map.ManageShopButtonPress(true);
		// With only 4 gold the new unit is refused and no gold is taken.
		Assert.False(shop.BuyItem(ShopItemList.SI_NewUnit));
		Assert.Equal(4, Info.nNorthGold);
		Assert.True(shop.BuyItem(ShopItemList.SI_IndianProtect));
		Host.Press("m_PopupButton");
		Assert.True(HostScreen.OnScreen(GameObject.Find("m_IndianProtectNorth")));
		map.ManageShopButtonPress(true);
		// A second protection is refused, and the bonus count stays at 1.
		Assert.False(shop.BuyItem(ShopItemList.SI_IndianProtect));
		Assert.Equal(1, Info.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect));
		// A stock mask from the server.
		Info.nNorthGold = 10;
		// Only the SI_ShootSpeed bit is set in the mask, so the new unit is refused even with 10
		// gold.
		shop.UpdateItemList(10, ARMY_SIDE.AS_North, 1 << (int)ShopItemList.SI_ShootSpeed);
		Assert.False(shop.BuyItem(ShopItemList.SI_NewUnit));
		Assert.True(shop.BuyItem(ShopItemList.SI_ShootSpeed));
	}

	[Fact]
	public void AnUmbrellaBoughtUnderTheStormFreesTheArmyAndMovesTheStorm()
	{
		MapSpec map = StartMap();
		map.SetWeather(1);
		WaitSelect(map);
		Assert.True(Info.ArmyArray[0].bAlreadyPlay);
		Host.Press("m_ShopButton");
		Host.Press("m_ItemUmbrella");
		// Ninety frames let the umbrella act: the bonus is used up, the army is freed and the
		// storm leaves country 1.
		StandIn.Frames(90);
		Assert.False(Info.ArmyArray[0].bAlreadyPlay);
		Assert.NotEqual(1, Info.nMeteoMapId);
		Assert.Equal(0, Info.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));
		TapCountry(map, 1);
		Assert.Equal(MapTurnStep.Step_SelectMove, map.GetTurnStep());
	}

	[Fact]
	public void TheComputerPlaysSouthsTurnAndHandsBackToNorth()
	{
		MapSpec map = StartMap(false);
		WaitSelect(map);
		Host.Press("m_SkipButton");
		WaitSelect(map);
		Assert.Equal(ARMY_SIDE.AS_North, Game.GetSideTurn());
		Assert.Equal(5, Info.nDate);
		// The computer spent part of its 13 gold (10 plus 3) during its turn.
		Assert.True(Info.nSouthGold < 13);
		// South also took country 4 during that turn.
		Assert.Equal(ARMY_SIDE.AS_South, Info.GetCountrySide(4));
	}

	[Fact]
	public void TheComputerStepsTowardsTheNearestTargetItsDifficultyAllows()
	{
		MapSpec map = StartMap();
		WaitSelect(map);
		MapControllerIA ia = new MapControllerIA();
		ia.SetMapSpec(map, ARMY_SIDE.AS_South);
		// The starting country is private and is set to 7 by reflection; GetNextStep is invoked
		// the same way.
		typeof(MapControllerIA).GetField("m_nMapId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ia, 7);
		MethodInfo next = typeof(MapControllerIA).GetMethod("GetNextStep", BindingFlags.NonPublic | BindingFlags.Instance);
		// Medium goes round the North armies (Illinois, Ohio, Pennsylvania) to Kansas.
		Assert.Equal(6, next.Invoke(ia, null));
		Info.SouthDifficulty = GameDifficulty.GDiff_Hard;
		// On hard, the same starting country gives a different step, 3.
		Assert.Equal(3, next.Invoke(ia, null));
	}
}
