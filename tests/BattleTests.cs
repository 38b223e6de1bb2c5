using System.Reflection;
using UnityEngine;
using Xunit;

// The Battle scene (jobs B1-B6) as the example's builder makes it, and the rules they rest on.
public class BattleTests
{
	// Battle started as MapSpec.LaunchBattle leaves the context, with the test armies of a launch
	// from outside the map (North: 6 infantry, 2 artillery, 3 cavalry, on the left; South alike).
	static Battle StartBattle(int nMapId, ControllerMode South, bool bHelp)
	{
		// North attacks, South plays at medium difficulty, and the computer side may retreat
		// (bIARetreat true).
		return StartBattle(nMapId, South, bHelp, ARMY_SIDE.AS_North, GameDifficulty.GDiff_Medium, true);
	}

	static Battle StartBattle(int nMapId, ControllerMode South, bool bHelp, ARMY_SIDE Attacker, GameDifficulty SouthDiff, bool bIARetreat)
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton game = GameSingleton.Instance;
		game.gameContext.BattleMapId = nMapId;
		game.gameContext.m_BattleInfo.AttackerSide = Attacker;
		game.gameContext.m_BattleInfo.bIsIARetreat = bIARetreat;
		MapInfo map = game.GetMapInfo();
		map.NorthCtrl = ControllerMode.Ctrl_P1;
		map.SouthCtrl = South;
		// -1 has every bit set and 0 has none, so bHelp true asks for the full help mask, which
		// BattleStartsPausedUnderItsHelpWithBothArmies expects to see at start.
		map.nHelpMask = bHelp ? -1 : 0;
		map.SouthDifficulty = SouthDiff;
		// The context and map fields above are written before the load, so the scene is loaded
		// with them already in place.
		StandIn.LoadScene("Battle");
		StandIn.Frame();
		// Indexing [0] throws if there is no active Battle, since FindObjectsOfType returns active
		// scene objects only.
		return (Battle)Object.FindObjectsOfType(typeof(Battle))[0];
	}

	static Army[] Armies(Battle battle)
	{
		// If the field is renamed, GetField gives null and the GetValue call throws
		// NullReferenceException.
		return (Army[])typeof(Battle).GetField("m_ArmyArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle);
	}

	// A tap at a field point (the field is centred on the screen).
	static void Tap(Vector2 v)
	{
		// Field point (100, 0) becomes screen point (612, 384). The following frame lets the tap
		// be handled before the caller asserts.
		StandIn.SetMouse(new Vector3(v.x + 512, v.y + 384, 0), true, true, true);
		StandIn.Frame();
	}

	static Vector2 UnitPos(Army army, UNIT_TYPE uType)
	{
		// Takes the regiment's first unit. GetUnit(0) is null once that unit is dead, as
		// ResolveHitsOnlyEnemyUnitsAndKillsThemAtTheirLastLife shows, and this call would then
		// throw.
		Units unit = army.GetRegiment(uType).GetUnit(0);
		return new Vector2(unit.GetPosX(), unit.GetPosY());
	}

	// A shot from Bs that has reached vPos (a cannonball lands there).
	static BattleShot Shot(Vector2 vPos, BATTLE_SIDE Bs, bool bCannonBall)
	{
		// Start and end are both vPos, so the shot has no distance to travel. The last argument is
		// 2 for a cannonball and 1 for a musket shot. The shot is registered in
		// ShotContainer.Instance before its single Update, so the Resolve calls that take that
		// container see it.
		BattleShot shot = new BattleShot(vPos, vPos, Bs, bCannonBall, bCannonBall ? 2 : 1);
		ShotContainer.Instance.AddShot(shot);
		shot.Update();
		return shot;
	}

	// Two landed cannonballs on each of the army's units.
	static void Shell(Army army, BATTLE_SIDE Bs, int nUnits)
	{
		// nUnits counts down across all three regiments, types 0 to 2 in order and the units
		// within each. With 11 units and nUnits 8, the loops stop after 8 units and leave 3, the
		// count asserted in ComputerDrivesRegimentsByDifficultyAndRetreatsWhenSurrounded; nUnits
		// 11 covers every unit.
		for (int t = 0; t < 3 && nUnits > 0; t++)
		{
			for (int i = 0; i < army.GetRegiment((UNIT_TYPE)t).GetUnitsCount() && nUnits > 0; i++, nUnits--)
			{
				Units unit = army.GetRegiment((UNIT_TYPE)t).GetUnit(i);
				Shot(new Vector2(unit.GetPosX(), unit.GetPosY()), Bs, true);
				Shot(new Vector2(unit.GetPosX(), unit.GetPosY()), Bs, true);
			}
		}
	}

	static string Text(string sName)
	{
		// Throws NullReferenceException if no active object has that name, because GameObject.Find
		// skips inactive objects, or if the object has no SpriteText.
		return GameObject.Find(sName).GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void BattleStartsPausedUnderItsHelpWithBothArmies()
	{
		// vSouthInf is taken before any frame of play, so it can be compared with South's aim
		// after 30 frames and again after 60.
		Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, true);
		Army[] armies = Armies(battle);
		Vector2 vSouthInf = armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry);
		StandIn.Frames(30);

		Assert.True(battle.IsHelpShow());
		Assert.False(battle.IsPlaying());
		// Unchanged after 30 frames: while the help is up, South's computer side has not moved.
		Assert.Equal(vSouthInf, armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry));
		// 6, 2 and 3 are the launch armies' infantry, artillery and cavalry counts.
		Assert.Equal("6", Text("NorthInfCount"));
		Assert.Equal("2", Text("SouthArtCount"));
		Assert.Equal("3", Text("SouthCavCount"));
		// North aims from the left half (x < 0) and South from the right.
		Assert.True(armies[0].GetPointOfFire(UNIT_TYPE.UType_Infentry).x < 0 && vSouthInf.x > 0);

		// Only this press lets play start; the next 60 frames must then move South.
		Host.Press("m_OkButton");
		StandIn.Frames(60);
		Assert.True(battle.IsPlaying());
		Assert.NotEqual(vSouthInf, armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry));
	}

	[Fact]
	public void TapsSelectARegimentMoveItAndSendItToAttack()
	{
		// Without the help there is no OK to press, so taps work after 10 frames.
		Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false);
		Army[] armies = Armies(battle);
		StandIn.Frames(10);
		Vector2 vCav = UnitPos(armies[0], UNIT_TYPE.UType_Cavalry);

		// The first tap on North's own cavalry selects it. The second, 100 to its right, gives it
		// a move target and shows its Target marker.
		Tap(vCav);
		Assert.Equal(UNIT_TYPE.UType_Cavalry, armies[0].GetSelection());
		Assert.NotNull(GameObject.Find("NorthCavSelected"));
		Tap(vCav + new Vector2(100, 0));
		Assert.NotNull(GameObject.Find("Target_UType_Cavalry"));
		StandIn.Frames(60);
		// After 60 frames the cavalry must aim beyond vCav.x + 50, half the tap's offset.
		Assert.True(armies[0].GetPointOfFire(UNIT_TYPE.UType_Cavalry).x > vCav.x + 50);

		Tap(UnitPos(armies[0], UNIT_TYPE.UType_Infentry));
		// The second tap lands on South's first infantry unit, so the order is an attack. The test
		// reads this through animation index 1 of the marker, not through the army.
		Tap(UnitPos(armies[1], UNIT_TYPE.UType_Infentry));
		Assert.Equal(1, GameObject.Find("Target_UType_Infentry").GetComponent<PackedSprite>().CurAnimIndex);
		// 450 frames. A count below South's 11 units means the attack killed at least one.
		StandIn.Frames(30 * 15);
		Assert.True(armies[1].GetSoldiersCount() < 11);
	}

	[Fact]
	public void ComputerDrivesRegimentsByDifficultyAndRetreatsWhenSurrounded()
	{
		// nMoved counts South's regiments whose point of fire changed within 90 frames. Easy must
		// move exactly 1 of the 3, Hard all 3.
		foreach (GameDifficulty diff in new GameDifficulty[] { GameDifficulty.GDiff_Easy, GameDifficulty.GDiff_Hard })
		{
			Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false, ARMY_SIDE.AS_North, diff, true);
			Army[] armies = Armies(battle);
			Vector2[] vStart = new Vector2[3];
			for (int t = 0; t < 3; t++) vStart[t] = armies[1].GetPointOfFire((UNIT_TYPE)t);
			StandIn.Frames(90);
			int nMoved = 0;
			for (int t = 0; t < 3; t++) nMoved += vStart[t] != armies[1].GetPointOfFire((UNIT_TYPE)t) ? 1 : 0;
			Assert.Equal(diff == GameDifficulty.GDiff_Easy ? 1 : 3, nMoved);
		}

		// The defender loses 8 of its 11 units: it retreats only if the map left it a way out.
		foreach (bool bWayOut in new bool[] { false, true })
		{
			// bWayOut is passed as bIARetreat. Shell kills 8 of South's units with the left side's
			// fire, and two frames later 3 remain. With false, the result must not be
			// BR_Def_Retreat.
			Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false, ARMY_SIDE.AS_North, GameDifficulty.GDiff_Easy, bWayOut);
			StandIn.Frames(10);
			Shell(Armies(battle)[1], BATTLE_SIDE.BS_Left, 8);
			StandIn.Frames(2);
			Assert.Equal(3, Armies(battle)[1].GetSoldiersCount());
			Assert.Equal(bWayOut, GameSingleton.Instance.gameContext.m_BattleInfo.Br == BattleResult.BR_Def_Retreat);
		}
	}

	// The right side's infantry, sent at the left side's, is given a spot from which its fire
	// segment (range 200, to its left) reaches into the target's zone.
	[Fact]
	public void ARightSideRegimentIsSentWithinRangeOfATargetOnItsLeft()
	{
		Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false);
		Army[] armies = Armies(battle);
		Rect rTgt = armies[0].GetZoneOfFire(UNIT_TYPE.UType_Infentry);
		Vector2 vNearest = Vector2.zero;
		// South's infantry is placed on BS_Right against North infantry's zone of fire. The call
		// returns true when it finds a spot and writes that spot to vNearest.
		Assert.True(new BattleController().ComputeNearestPositionToShoot(armies[1].GetRegiment(UNIT_TYPE.UType_Infentry), BATTLE_SIDE.BS_Right, rTgt, ref vNearest, battle.GetBattleField(), armies[0].GetRegiment(UNIT_TYPE.UType_Infentry)));
		// The fire segment runs from vNearest.x - 200 to vNearest.x and must overlap rTgt from the
		// right. For a target spanning x -150 to -50, a spot at x 100 passes, since 100 > -150 and
		// -100 < -50.
		Assert.True(vNearest.x > rTgt.xMin && vNearest.x - 200f < rTgt.xMax);
	}

	[Fact]
	public void ResolveHitsOnlyEnemyUnitsAndKillsThemAtTheirLastLife()
	{
		Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false);
		Army south = Armies(battle)[1];
		ShotContainer shots = ShotContainer.Instance;
		Units unit = south.GetRegiment(UNIT_TYPE.UType_Infentry).GetUnit(0);
		Vector2 vPos = new Vector2(unit.GetPosX(), unit.GetPosY());

		// A South shot on South's own unit. It is added first and must stay unhit through every
		// Resolve below.
		BattleShot own = Shot(vPos, BATTLE_SIDE.BS_Right, false);
		// Three enemy musket shots, each cleared after its Resolve. Each must hit, and Resolve
		// must return false every time.
		for (int i = 0; i < 3; i++)
		{
			BattleShot enemy = Shot(vPos, BATTLE_SIDE.BS_Left, false);
			Assert.False(south.Resolve(ref shots, battle.GetBattleField()));
			Assert.True(enemy.m_bHit);
			shots.Clean();
		}
		Assert.False(own.m_bHit);
		// The same object is still in slot 0, so the unit has survived three hits.
		Assert.Same(unit, south.GetRegiment(UNIT_TYPE.UType_Infentry).GetUnit(0));
		// The fourth hit kills it: slot 0 then gives null, and no other unit moves into it.
		Shot(vPos, BATTLE_SIDE.BS_Left, false);
		south.Resolve(ref shots, battle.GetBattleField());
		Assert.Null(south.GetRegiment(UNIT_TYPE.UType_Infentry).GetUnit(0));

		// A cannonball hurts both guns of the battery (2 of their 4 lives); a second one kills them.
		Units gun = south.GetRegiment(UNIT_TYPE.UType_Artillry).GetUnit(0);
		// Both rounds start at 0x7. Each cannonball takes 2 of the 4 lives, so the guns survive
		// the first round and die on the second.
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(0x7, south.GetAliveType());
			// Aimed half a UNIT_SPACE off the first gun's y, the spot that the comment above
			// counts as hitting both guns of the battery.
			Shot(new Vector2(gun.GetPosX(), gun.GetPosY() - Regiment.UNIT_SPACE / 2), BATTLE_SIDE.BS_Left, true);
			south.Resolve(ref shots, battle.GetBattleField());
			shots.Clean();
		}
		// 0x7 becomes 0x5 once the battery is gone. 8 is 11 less the infantry unit and the two
		// guns, and the Cleans leave the shot list empty.
		Assert.Equal(0x5, south.GetAliveType());
		Assert.Equal(8, south.GetSoldiersCount());
		Assert.Empty(shots.m_BattleShotArray);
	}

	[Fact]
	public void OnARiverMapARegimentCrossesByABridgeWithDryFeet()
	{
		Battle battle = StartBattle(4, ControllerMode.Ctrl_IA, false, ARMY_SIDE.AS_North, GameDifficulty.GDiff_Easy, true);
		Army north = Armies(battle)[0];
		BattleField field = battle.GetBattleField();
		Assert.True(field.IsaRiver());
		StandIn.Frames(10);
		Tap(UnitPos(north, UNIT_TYPE.UType_Cavalry));
		Tap(new Vector2(300, -300));
		// Checked on every one of 360 frames: each living cavalry unit's foot point, its y plus
		// m_unit.BottomRight.y, must never lie on RS_Water. Null slots are dead units and are
		// skipped.
		for (int f = 0; f < 30 * 12; f++)
		{
			StandIn.Frame();
			Regiment cav = north.GetRegiment(UNIT_TYPE.UType_Cavalry);
			for (int i = 0; i < cav.GetUnitsCount(); i++)
			{
				Units unit = cav.GetUnit(i);
				if (unit != null)
					Assert.NotEqual(RiverSide.RS_Water, field.GetRiverSide(new Vector2(unit.GetPosX(), unit.GetPosY() + unit.m_unit.BottomRight.y)).RSide);
			}
		}
		// At the end the regiment aims from the right bank.
		Assert.Equal(RiverSide.RS_Right, field.GetRiverSide(north.GetPointOfFire(UNIT_TYPE.UType_Cavalry)).RSide);
	}

	[Fact]
	public void AUnitOfTheEdgeRowGoesOnOverTheBridgeFromItsNearGate()
	{
		Battle battle = StartBattle(4, ControllerMode.Ctrl_IA, false, ARMY_SIDE.AS_North, GameDifficulty.GDiff_Easy, true);
		Army north = Armies(battle)[0];
		BattleField field = battle.GetBattleField();
		StandIn.Frames(10);
		Tap(UnitPos(north, UNIT_TYPE.UType_Cavalry));
		// Unit 2 is the one checked. After 360 frames its foot point, computed as in the previous
		// test, must be on the right bank rather than on a gate or in the water.
		Tap(new Vector2(288, -264));
		StandIn.Frames(30 * 12);
		Units unit = north.GetRegiment(UNIT_TYPE.UType_Cavalry).GetUnit(2);
		Assert.Equal(RiverSide.RS_Right, field.GetRiverSide(new Vector2(unit.GetPosX(), unit.GetPosY() + unit.m_unit.BottomRight.y)).RSide);
	}

	[Fact]
	public void RiverBlocksFeetOffTheBridgesWhichLeadAcrossUntilShelledDown()
	{
		Battle battle = StartBattle(3, ControllerMode.Ctrl_IA, false);
		BattleField field = battle.GetBattleField();
		int nBridge = -1;
		Rect rWet = new Rect(-20, -16, 32, 32);
		// A 32-wide rect from x -20 to 12 has its centre at -4. Off the bridges it is blocked, and
		// RectMoveTo pushes it back until its centre is below -40.
		Assert.Equal(MapReactor.MapR_Block, field.RectMoveTo(ref rWet, ref nBridge));
		Assert.True(rWet.center.x < -40);
		// The same rect at y 140 to 172 is on bridge 0, which is written to nBridge.
		Rect rDry = new Rect(-20, 140, 32, 32);
		Assert.Equal(MapReactor.MapR_OnBridge, field.RectMoveTo(ref rDry, ref nBridge));
		Assert.Equal(0, nBridge);

		// From the left bank to the right one: the near gate of the nearest bridge, then its far gate.
		SideInfo from = field.GetRiverSide(new Vector2(-200, 100));
		Vector2 vTarget = new Vector2(200, 100);
		float fThickness = -1;
		// From (-200, 100), the first call gives the nearest bridge's left gate (-60, 150) and
		// thickness 60. From that gate, the second call gives the far gate (60, 150), 120 to the
		// right.
		field.ComputeBridgeTarget(ref from, field.GetRiverSide(vTarget), new Vector2(-200, 100), ref vTarget, ref fThickness, -1, BATTLE_SIDE.BS_Neutral);
		Assert.Equal(new Vector2(-60, 150), vTarget);
		Assert.Equal(60f, fThickness);
		from = field.GetRiverSide(vTarget);
		Assert.Equal(RiverSide.RS_GateLeft, from.RSide);
		vTarget = new Vector2(200, 100);
		field.ComputeBridgeTarget(ref from, field.GetRiverSide(vTarget), new Vector2(-60, 150), ref vTarget, ref fThickness, -1, BATTLE_SIDE.BS_Neutral);
		Assert.Equal(new Vector2(60, 150), vTarget);

		// Two cannonballs bring the bridge down: the unit on it drowns, the way goes by the other one.
		StandIn.Frames(10);
		Army north = Armies(battle)[0];
		Units unit = north.GetRegiment(UNIT_TYPE.UType_Infentry).GetUnit(0);
		// The unit's target is set to its own spot at (0, 166) so that it stays on the bridge the
		// two cannonballs at (10, 150) bring down.
		unit.SetLocalPosition(new Vector2(0, 166));
		unit.SetTargetPosition(new Vector2(0, 166), false);
		Shot(new Vector2(10, 150), BATTLE_SIDE.BS_Right, true);
		Shot(new Vector2(10, 150), BATTLE_SIDE.BS_Right, true);
		ShotContainer shots = ShotContainer.Instance;
		// BattleField.Resolve returns true when the bridge falls. ResolveBridge then removes the
		// unit standing on it.
		Assert.True(field.Resolve(ref shots, battle));
		north.ResolveBridge(field);
		Assert.Null(north.GetRegiment(UNIT_TYPE.UType_Infentry).GetUnit(0));
		from = field.GetRiverSide(new Vector2(-200, 100));
		vTarget = new Vector2(200, 100);
		// With the bridge at y 150 gone, and 0 passed where the earlier calls passed -1, the way
		// now leads to (-60, -150).
		field.ComputeBridgeTarget(ref from, field.GetRiverSide(vTarget), new Vector2(-200, 100), ref vTarget, ref fThickness, 0, BATTLE_SIDE.BS_Neutral);
		Assert.Equal(new Vector2(-60, -150), vTarget);
	}

	[Fact]
	public void PauseHaltsTheBattleUnderTheHelpWhoseQuitRetreats()
	{
		Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false);
		Army[] armies = Armies(battle);
		StandIn.Frames(30);
		Host.Press("PauseButton");
		// vSouthInf is taken after the pause press, so any later change would come from frames
		// played while paused.
		Vector2 vSouthInf = armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry);
		StandIn.Frames(30);
		Assert.True(BattleSingleton.Instance.m_bPause);
		Assert.False(battle.IsPlaying());
		Assert.Equal(vSouthInf, armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry));

		// OK on the pause help resumes play, and South moves again.
		Host.Press("m_OkButton");
		StandIn.Frames(30);
		Assert.False(BattleSingleton.Instance.m_bPause);
		Assert.NotEqual(vSouthInf, armies[1].GetPointOfFire(UNIT_TYPE.UType_Infentry));

		Host.Press("PauseButton");
		// North attacks by default, so quitting from the pause menu records the attacker's
		// retreat.
		Host.Press("m_QuitButton");
		Assert.Equal(BattleResult.BR_Att_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
	}

	[Fact]
	public void EndPopupComesWithTheResultForEachEnding()
	{
		// North retreats by the pad's button: the attacker's retreat, or the defender's.
		foreach (ARMY_SIDE attacker in new ARMY_SIDE[] { ARMY_SIDE.AS_North, ARMY_SIDE.AS_South })
		{
			// bIARetreat is false, so any retreat comes only from North's button.
			Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false, attacker, GameDifficulty.GDiff_Easy, false);
			StandIn.Frames(10);
			Host.Press("Tact_RetreatButton");
			// The press writes the result at once, before any frame runs.
			Assert.Equal(attacker == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
			// 45 frames bring up the popup, whose button then ends the battle.
			StandIn.Frames(45);
			Host.Press("m_PopupButton");
			Assert.True(battle.m_bIsBattleEnded);
			Assert.False(battle.IsPlaying());
		}

		// South beaten; then both beaten in the same frame, which counts as the attacker's defeat.
		for (int nBeaten = 1; nBeaten <= 2; nBeaten++)
		{
			Battle battle = StartBattle(2, ControllerMode.Ctrl_IA, false);
			StandIn.Frames(10);
			// 11 is every South unit (6 + 2 + 3). When nBeaten is 2, North is shelled too before
			// the same frame.
			Shell(Armies(battle)[1], BATTLE_SIDE.BS_Left, 11);
			if (nBeaten == 2)
				Shell(Armies(battle)[0], BATTLE_SIDE.BS_Right, 11);
			// Br is reset to BR_Draw so that the assertion reads the value written by the next
			// frame, not one set earlier.
			GameSingleton.Instance.gameContext.m_BattleInfo.Br = BattleResult.BR_Draw;
			StandIn.Frame();
			Assert.Equal(nBeaten == 1 ? BattleResult.BR_Def_Defeat : BattleResult.BR_Att_Defeat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
			Assert.Equal(0, Armies(battle)[1].GetSoldiersCount());
			StandIn.Frames(45);	// the popup, and the won battle counted for the human North only
			Assert.True(HostScreen.OnScreen(GameObject.Find("m_PopupButton")));
			// The GC_BattleWon count is 1 when North wins and 0 when both fall, since that ending
			// counts as North's defeat as attacker.
			Assert.Equal(nBeaten == 1 ? 1 : 0, GameSingleton.Instance.saveData.m_AchievementInfo.m_ItemArray[(int)GameCenterAchievement.GC_BattleWon].nValue);
		}
	}

	[Fact]
	public void AnAttackOnTheMapIsFoughtInBattleAndItsResultGoesBackToTheMap()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		// The buttons are pressed in this order, from the title through game setup to the map.
		foreach (string s in new[] { "m_playBtn", "m_newBtn", "m_CtrlBtnSouth", "m_EnvBtnAttack", "m_EnvBtnWeather", "m_EnvBtnRenfort", "m_StartBtn" }) Host.Press(s);
		StandIn.Frames(3);
		Host.Press("m_OkButton");
		Host.Press("m_PopupButton");
		MapSpec map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		// Stops after 3000 frames even if m_SkipButton never enables; one more frame then runs.
		for (int i = 0; i < 3000 && !map.m_SkipButton.controlIsEnabled; i++) StandIn.Frame();
		StandIn.Frame();
		Tap(map.GetCountry(2).m_Infos.m_vPivot);	// Ohio's army attacks Tennessee
		Tap(map.GetCountry(6).m_Infos.m_vPivot);
		// Waits at most 3000 frames for the Battle scene, which the next assertion checks.
		for (int i = 0; i < 3000 && StandIn.LoadedScene != "Battle"; i++) StandIn.Frame();
		Assert.Equal("Battle", StandIn.LoadedScene);
		StandIn.Frames(2);
		Host.Press("m_OkButton");
		StandIn.Frames(10);

		Battle battle = (Battle)Object.FindObjectOfType(typeof(Battle));
		Vector2 vCav = UnitPos(Armies(battle)[0], UNIT_TYPE.UType_Cavalry);
		// Four musket shots at North's first cavalry unit, one more than a unit survives in
		// ResolveHitsOnlyEnemyUnitsAndKillsThemAtTheirLastLife. All 11 South units are then
		// shelled.
		for (int i = 0; i < 4; i++) Shot(vCav, BATTLE_SIDE.BS_Right, false);
		Shell(Armies(battle)[1], BATTLE_SIDE.BS_Left, 11);
		StandIn.Frames(45);
		Host.Press("m_PopupButton");
		// 600 frames after the popup's button, for the return to the Map scene.
		StandIn.Frames(600);

		Assert.Equal("Map", StandIn.LoadedScene);
		MapInfo info = GameSingleton.Instance.GetMapInfo();
		// Country 6 now belongs to North, and the army there is North's with strength 10, after
		// the cavalry unit lost above.
		Assert.Equal(ARMY_SIDE.AS_North, info.GetCountrySide(6));
		ArmyInfo winner = info.ArmyArray[info.GetArmyId(6)];
		Assert.Equal(ARMY_SIDE.AS_North, winner.nSide);
		Assert.Equal(10, winner.GetArmyStrength());
	}
}
