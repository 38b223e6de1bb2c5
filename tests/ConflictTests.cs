using System.Reflection;
using UnityEngine;
using Xunit;

// Attacks, forts and train raids resolved on the map (mini-games off), the end of the game and Ending.
public class ConflictTests
{
	const ARMY_SIDE N = ARMY_SIDE.AS_North, S = ARMY_SIDE.AS_South;
	static GameSingleton Game { get { return GameSingleton.Instance; } }
	static MapInfo Info { get { return Game.GetMapInfo(); } }

	// Title, new game, Settings with both sides human and mini-games, raids, storm and reinforcements off.
	static MapSpec StartMap()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		foreach (string s in new[] { "m_playBtn", "m_newBtn", "m_CtrlBtnSouth", "m_EnvBtnMiniGames", "m_EnvBtnAttack", "m_EnvBtnWeather", "m_EnvBtnRenfort", "m_StartBtn" }) Host.Press(s);
		StandIn.Frames(3);
		Host.Press("m_OkButton");
		Host.Press("m_PopupButton");
		return WaitSelect();
	}

	// Frames until the side to play may select an army.
	static MapSpec WaitSelect()
	{
		MapSpec map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		for (int i = 0; i < 3000 && !(map.GetTurnStep() == MapTurnStep.Step_SelectArmy && map.m_SkipButton.controlIsEnabled); i++) StandIn.Frame();
		StandIn.Frame();
		return map;
	}

	// Taps the army's country, then the target; the move and what follows play for nFrames.
	static void Move(MapSpec map, int nFrom, int nTo, int nFrames)
	{
		foreach (int n in new[] { nFrom, nTo })
		{
			Vector3 v = map.GetCountry(n).m_Infos.m_vPivot;
			StandIn.SetMouse(new Vector3(v.x + 512, v.y + 384, 0), true, true, true);
			StandIn.Frame();
		}
		StandIn.Frames(nFrames);
	}

	static void Skip()
	{
		Host.Press("m_SkipButton");
		WaitSelect();
	}

	[Fact]
	public void AnAttackIsResolvedWithItsPopupsAndItsResultApplied()
	{
		MapSpec map = StartMap();
		Move(map, 2, 6, 0);
		ArmyInfoPopup def = null;
		for (int i = 0; i < 900 && def == null; i++)
		{
			StandIn.Frame();
			foreach (ArmyInfoPopup p in Object.FindObjectsOfType(typeof(ArmyInfoPopup))) if (p.m_ResultPs.gameObject.active && p.m_NameText.Text == "Tennessee") def = p;
		}
		GameContext.BattleInfo bi = Game.gameContext.m_BattleInfo;
		Assert.Equal(Info.ArmyArray[bi.nArmyIdDef].nInf.ToString(), def.m_InfText.Text);
		StandIn.Frames(300);
		ARMY_SIDE owner = (bi.Br == BattleResult.BR_Def_Defeat || bi.Br == BattleResult.BR_Def_Retreat) ? N : S;
		Assert.Equal(owner, Info.GetCountrySide(6));
		Assert.Equal(owner, Info.GetArmyOnMapId(6));
	}

	// The attacker from Ohio (army 1) already stands in Tennessee beside its defender (army 3).
	[Theory]
	[InlineData(BattleResult.BR_Att_Defeat, false, 5, S)]
	[InlineData(BattleResult.BR_Def_Defeat, false, 5, N)]
	[InlineData(BattleResult.BR_Att_Retreat, false, 6, S)]
	[InlineData(BattleResult.BR_Def_Retreat, false, 5, N)]	// into an ally, merged
	[InlineData(BattleResult.BR_Def_Retreat, true, 5, N)]	// no own neighbour: defeated
	[InlineData(BattleResult.BR_Draw, false, 4, ARMY_SIDE.AS_Neutral)]
	public void EachBattleResultIsAppliedToTheMap(BattleResult br, bool bCornered, int nArmies, ARMY_SIDE armyOn6)
	{
		MapSpec map = StartMap();
		if (bCornered) { map.SetCountrySide(7, N); map.SetCountrySide(10, N); }
		GameContext.BattleInfo bi = Game.gameContext.m_BattleInfo;
		bi.AttackerSide = N; bi.nArmyIdAtt = 1; bi.nArmyIdDef = 3; bi.nMapId = 6; bi.nMapIdFrom = 2; bi.Br = br;
		Info.ArmyArray[1].nMapId = 6;
		Game.gameContext.m_FromScene = SceneFrom.From_Battle;
		map.UpdateFromLastScene();
		StandIn.Frames(600);
		Assert.Equal(nArmies, Info.ArmyArray.Length);
		Assert.Equal(armyOn6, Info.GetArmyOnMapId(6));
		Assert.Equal(armyOn6 == N ? N : S, Info.GetCountrySide(6));
	}

	[Fact]
	public void AMoveIntoAnEnemyStationCapturesItOrIsRepulsed()
	{
		MapSpec map = StartMap();
		Move(map, 2, 1, 0);
		Host.Press("m_PopupButton");	// the merge, to leave Ohio's station empty
		StandIn.Frames(30);
		Skip();
		Move(map, 6, 2, 900);
		Assert.Equal(SceneFrom.From_Fort, Game.gameContext.m_FromScene);
		bool bTaken = Game.gameContext.m_FortInfo.Fr == FortResult.FR_Att_Complete;
		Assert.Equal(bTaken, map.GetAttackPopup().IsSuccess());
		Assert.Equal(bTaken ? S : N, Info.GetCountrySide(2));
		Assert.Equal(bTaken ? 2 : 6, Info.ArmyArray[Info.ArmyArray.Length - 3].nMapId);
	}

	// MapSpec's test: the attack succeeds when the roll is under the chance.
	[Theory]
	[InlineData(0.5f, 0.49f, true)]
	[InlineData(0.5f, 0.5f, false)]
	[InlineData(0.5f, 0.51f, false)]
	public void AnAttackSucceedsWhenTheRollIsUnderTheChance(float fChance, float fRoll, bool bSuccess)
	{
		AttackPopup popup = StartMap().GetAttackPopup();
		popup.Init(N, fChance, fRoll);
		Assert.Equal(bSuccess, popup.IsSuccess());
	}

	[Fact]
	public void ATrainPassingAnEnemyArmyIsRobbedOrGoesOn()
	{
		MapSpec map = StartMap();
		Move(map, 1, 0, 30);
		Skip();
		Move(map, 6, 5, 30);
		Skip();
		Skip();
		Move(map, 5, 1, 30);	// a South army in Illinois, on North's line
		int nNorth = Info.nNorthGold, nSouth = Info.nSouthGold;
		Skip();
		bool bRobbed = Game.gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete;
		Assert.Equal(S, Game.gameContext.m_TrainInfo.AttackerSide);
		Assert.Equal(nNorth + (bRobbed ? 0 : 2), Info.nNorthGold);
		Assert.Equal(nSouth + (bRobbed ? 2 : 0), Info.nSouthGold);
	}

	// North keeps playing with an army, a fully owned line, or the gold of a new unit and a free
	// country to put it on.
	[Theory]
	[InlineData(true, false, 0, false)]
	[InlineData(false, true, 0, false)]
	[InlineData(false, false, 5, false)]
	[InlineData(false, false, 4, true)]
	public void ASideStaysInTheGameWithAnArmyALineOrTheMeansToBuyOne(bool bArmy, bool bLine, int nGold, bool bEnded)
	{
		MapSpec map = StartMap();
		if (!bArmy) Info.ArmyArray = System.Array.FindAll(Info.ArmyArray, a => a.nSide == S);
		Info.nNorthGold = nGold;
		if (!bLine) map.SetCountrySide(2, S);
		map.CheckGameEnded();
		Assert.Equal(bEnded, typeof(MapSpec).GetField("m_bIsGameEnded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(map));
	}

	// A saved game in September 1861 where North holds only Illinois, no army and the gold of one
	// unit: South takes Illinois and the game ends, a speed win five months after the April start.
	[Fact]
	public void TakingASidesLastMeansEndsTheGameAndEndingFollows()
	{
		StartMap();
		Info.ArmyArray = System.Array.FindAll(Info.ArmyArray, a => a.nSide == S);
		Info.ArmyArray[0].nMapId = 5;
		foreach (int n in new[] { 0, 2, 3, 5 }) Game.SetCountrySide(n, S);
		Info.nNorthGold = 5;
		Info.nSideTurn = S;
		Info.nDate = 9;
		Game.Save(true);
		Host.StartTitle();
		Host.Press("m_playBtn");
		Host.Press("m_continueBtn");
		StandIn.Frames(2);
		Move(WaitSelect(), 5, 1, 200);
		Assert.Equal("Ending", StandIn.LoadedScene);
		Assert.True(Game.gameContext.m_EndInfo.bIsWin);
		Assert.Equal(S, Game.gameContext.m_EndInfo.ArmySide);
		Assert.True(Game.saveData.m_AchievementInfo.m_ItemArray[(int)GameCenterAchievement.GC_SpeedWin].bUnlocked);
	}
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
