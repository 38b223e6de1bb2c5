/*
 * Starts the TrainAttack and FortCapture mini-games straight from a fresh title, using the context
 * the map would set. It then drives them with keys, mouse taps and direct button input, checking
 * animations, hearts, bullets, enemy actions and the result written back to the game context.
 * Train and Fort choose who controls each side and set the help mask: -1 shows the help first and
 * 0 skips it. The last two tests instead reach the mini-games through real map moves, with raids,
 * storm and reinforcements off so that only the moves decide what starts. Each game ends with its
 * result in gameContext and a popup press that returns to Map with the mini-game as the origin.
 */
using UnityEngine;
using Xunit;

// The mini-games (jobs A1-A4, F1-F4) as the example's scenes join them, started with the context
// the map writes.
public class MiniGameTests
{
	/// <summary>
	/// North is the computer and South, the raider, takes the given controller. nLiveUp adds that
	/// many SI_LiveUp bonuses to South before the scene loads, and one frame after loading the
	/// engine instance is ready.
	/// </summary>
	static ATT_Engine Train(ControllerMode attacker, int nHelpMask, int nLiveUp = 0)
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton game = GameSingleton.Instance;
		game.GetMapInfo().NorthCtrl = ControllerMode.Ctrl_IA;
		game.GetMapInfo().SouthCtrl = attacker;
		game.GetMapInfo().nHelpMask = nHelpMask;
		game.AddBonus(ARMY_SIDE.AS_South, ShopItemList.SI_LiveUp, nLiveUp);
		// As MapSpec.ComputeTrainAttack and LaunchTrainAttack: North's train, South's raid.
		game.gameContext.m_FromScene = SceneFrom.From_Map;
		game.gameContext.m_TrainInfo.AttackerSide = ARMY_SIDE.AS_South;
		StandIn.LoadScene("TrainAttack");
		StandIn.Frame();
		return ATT_Engine.Instance;
	}

	static string Anim(Component comp)
	{
		// Gives the name of the sprite's current animation, the player state most tests check.
		return comp.GetComponent<PackedSprite>().GetCurAnim().name;
	}

	static int ActiveCount(PackedSprite[] array)
	{
		// Counts the active sprites in an array, which is how many hearts or bullets are shown on
		// screen.
		return System.Array.FindAll(array, ps => ps.gameObject.active).Length;
	}

	[Fact]
	public void TrainAttackStartsPausedBehindItsHelpWithTheTrainAndTheRunner()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, -1, 2);
		ATT_EnemyActionsArray enemies = eng.GetEnemyActions();
		Assert.Equal(10, enemies.GetCount());
		Assert.Equal(ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_IDLE, enemies.Get(4).m_action);
		Assert.Equal(5, eng.m_Player.GetHeartLifeCount());	// 3 and the two SI_LiveUp bonuses
		Assert.Equal(5, ActiveCount(eng.m_HeartArray));
		Assert.Equal("Run", Anim(eng.m_Player));
		Assert.IsType<ATT_PlayerHumanController>(eng.m_attackerCtrl);
		StandIn.Frames(30);
		// While the help is shown the game stays paused and the raid does not advance.
		Assert.True(eng.IsPaused());
		Assert.Equal(0f, eng.GetRaidDistance());

		Host.Press("m_OkButton");
		StandIn.Frames(30);
		// Closing the help unpauses the game, and the distance starts to grow.
		Assert.False(eng.IsPaused());
		Assert.True(eng.GetRaidDistance() > 0f);
	}

	[Fact]
	public void HumanRunnerJumpsCrouchesAndShootsFromTheKeysAndMouse()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, 0);
		float fGroundY = eng.m_Player.GetY();
		StandIn.SetKey(KeyCode.Space);
		StandIn.Frames(15);
		Assert.Equal("Jump", Anim(eng.m_Player));
		// Held for 15 frames, space lifts the runner more than 100 above its ground height.
		Assert.True(eng.m_Player.GetY() > fGroundY + 100f);
		StandIn.Frames(30);
		// Thirty frames later it is back at exactly the same height and running again.
		Assert.Equal(fGroundY, eng.m_Player.GetY());
		Assert.Equal("Run", Anim(eng.m_Player));

		StandIn.SetKey(KeyCode.DownArrow);
		StandIn.Frames(30);
		Assert.True(eng.m_attackerCtrl.IsBendingDown());
		Assert.Equal("Crouch", Anim(eng.m_Player));
		StandIn.SetKey(KeyCode.UpArrow);
		StandIn.Frame();
		// Switching to the up key ends the crouch within one frame.
		Assert.Equal("Run", Anim(eng.m_Player));

		StandIn.SetMouse(new Vector3(600, 400, 0), true, true, true);
		StandIn.Frame();
		// A click switches the runner to shooting.
		Assert.Equal("Shoot", Anim(eng.m_Player));
	}

	[Fact]
	public void EnemiesWatchJumpOnTheRunnerAndFallWhenShot()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, 0);
		ATT_EnemyActionsArray enemies = eng.GetEnemyActions();
		ATT_EnemyActions watcher = null;
		bool bFall = false;
		// Loops for up to 300 frames, stopping once some enemy has fallen and a watching enemy is
		// on screen (x under 1000) with animation index 1.
		for (int n = 0; n < 300 && (watcher == null || !bFall); n++)
		{
			StandIn.Frame();
			// The watcher is reset each frame, so the one kept was seen in the last frame.
			watcher = null;
			for (int i = 0; i < enemies.GetCount(); i++)
			{
				ATT_EnemyActions e = enemies.Get(i);
				bFall |= e.m_action == ATT_EnemyActions.ENEMY_ACTION.EA_FALL;
				if (e.m_action == ATT_EnemyActions.ENEMY_ACTION.EA_WATCH && e.m_enemy.GetX() < 1000f && e.m_enemy.GetAnimationIndex() == 1)
					watcher = e;
			}
		}
		Assert.True(bFall);
		Assert.NotNull(watcher);

		// A click at the watcher's position hits it, and 20 frames later it is gone.
		StandIn.SetMouse(new Vector3(watcher.m_enemy.GetX(), watcher.m_enemy.GetY(), 0), true, true, true);
		StandIn.Frame();
		Assert.Equal(ATT_EnemyActions.ENEMY_ACTION.EA_HIT, watcher.m_action);
		Assert.True(watcher.m_enemy.bKillInWindow);
		StandIn.Frames(20);
		Assert.False(watcher.m_enemy.IsVisible());
	}

	// An enemy falling or on the ground does not hold back the next one: each jumps as it passes
	// its own threshold, 60 to 70% of the screen width.
	[Fact]
	public void EachEnemyJumpsAtItsThresholdWhileAnotherFalls()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, 0);
		ATT_EnemyActionsArray enemies = eng.GetEnemyActions();
		bool[] bJumped = new bool[enemies.GetCount()];
		// 150 frames give the first three enemies time to pass their thresholds.
		for (int n = 0; n < 150; n++)
		{
			StandIn.Frame();
			for (int i = 0; i < enemies.GetCount(); i++)
			{
				ATT_EnemyActions e = enemies.Get(i);
				if (e.m_action == ATT_EnemyActions.ENEMY_ACTION.EA_JUMP && !bJumped[i])
				{
					bJumped[i] = true;
					// Only the frame of each enemy's first jump is checked, at its x in that
					// frame.
					Assert.True(e.m_enemy.GetX() > 600f);
				}
			}
		}
		Assert.True(bJumped[0] && bJumped[1] && bJumped[2]);
	}

	// Each obstacle reaching the runner: a rock or a crack hits unless it jumps, a tree unless it
	// crouches, one heart once however long it stays in the zone.
	[Theory]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1, -312f, KeyCode.None, 1)]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1, -312f, KeyCode.Space, 0)]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0, -262f, KeyCode.None, 1)]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0, -262f, KeyCode.Space, 0)]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2, -212f, KeyCode.Space, 1)]
	[InlineData(ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2, -212f, KeyCode.DownArrow, 0)]
	public void ObstacleCostsOneHeartUnlessAvoided(ATT_Obstacle.OBSTACLE_TYPE type, float fPosX, KeyCode key, int nLost)
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, 0);
		// The key is set a frame before the obstacle is launched, so the runner is already jumping
		// or crouching when it arrives.
		StandIn.SetKey(key);
		StandIn.Frame();
		eng.m_ObstacleArray[0].Launch(type, fPosX);
		// Six frames bring the obstacle through the runner's zone, and at most one heart is lost.
		StandIn.Frames(6);
		Assert.Equal(3 - nLost, eng.m_Player.GetHeartLifeCount());
		Assert.Equal(3 - nLost, ActiveCount(eng.m_HeartArray));
	}

	[Fact]
	public void RunnerWithNoHeartLeftLosesAndTheMapGetsTheDefeat()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_P1, 0);
		int nHearts = 3;
		while (eng.GetState() == Engine.GAME_STATE.GS_PLAY)
		{
			StandIn.Frame();
			int nNow = eng.m_Player.GetHeartLifeCount();
			// Hearts drop by at most one per frame, and reaching zero ends play with a loss in
			// that same frame.
			Assert.True(nNow == nHearts || nNow == nHearts - 1);
			nHearts = nNow;
			Assert.True(nHearts > 0 || eng.GetState() == Engine.GAME_STATE.GS_LOSE);
		}
		Assert.Equal(0, nHearts);
		Assert.Equal("Lose", Anim(eng.m_Player));
		Assert.Equal(TrainResult.TR_Att_Defeat, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);

		// Forty frames let the end popup appear before it is pressed.
		StandIn.Frames(40);
		Host.Press("m_PopupButton");
		StandIn.Frame();
		Assert.Equal("Map", StandIn.LoadedScene);
		Assert.Equal(SceneFrom.From_Train, GameSingleton.Instance.gameContext.m_FromScene);
	}

	// With its two SI_LiveUp hearts, as each enemy jumps on it in turn.
	[Fact]
	public void ComputerRunnerPlaysByItselfAndRobsTheTrain()
	{
		ATT_Engine eng = Train(ControllerMode.Ctrl_IA, 0, 2);
		Assert.IsType<ATT_PlayerAIController>(eng.m_attackerCtrl);
		Assert.False(eng.IsDefender());
		// 600 frames are enough for the computer to cover the whole raid length.
		StandIn.Frames(30 * 20);
		Assert.Equal(Engine.GAME_STATE.GS_WIN, eng.GetState());
		Assert.True(eng.GetRaidDistance() >= eng.GetRaidLength());
		Assert.Equal("Win", Anim(eng.m_Player));
		Assert.Equal(TrainResult.TR_Att_Complete, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);
		Assert.True(eng.m_Player.GetHeartLifeCount() > 0);
	}

	/// <summary>
	/// North, on its turn, attacks with the given controller while South defends; the help mask
	/// works as in Train.
	/// </summary>
	static CAP_Engine Fort(ControllerMode attacker, ControllerMode defender, int nHelpMask)
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton game = GameSingleton.Instance;
		game.GetMapInfo().NorthCtrl = attacker;
		game.GetMapInfo().SouthCtrl = defender;
		game.GetMapInfo().nHelpMask = nHelpMask;
		// As MapSpec.LaunchFortAttack: North, taking its turn, attacks.
		game.gameContext.m_FromScene = SceneFrom.From_Map;
		game.gameContext.m_FortInfo.AttackerSide = ARMY_SIDE.AS_North;
		StandIn.LoadScene("FortCapture");
		StandIn.Frame();
		return CAP_Engine.Instance;
	}

	static void Hold(UIButton btn, POINTER_INFO.INPUT_EVENT evt)
	{
		// Sends a pointer event to the button itself, so a press can be held across frames and
		// released later.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		btn.OnInput(ref ptr);
	}

	static void Tap(float fX, float fY)
	{
		StandIn.SetMouse(new Vector3(fX, fY, 0), true, true, true);
		StandIn.Frame();
	}

	[Fact]
	public void FortCaptureStartsWithTheDefendersInTheirPlacesBehindItsHelp()
	{
		CAP_Engine eng = Fort(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA, -1);
		CAP_EnemyActionsArray enemies = eng.GetEnemyActions();
		Assert.Equal(5, enemies.GetCount());
		// Counts the enemies in each hiding place to check that none holds more than its capacity.
		int[] nPlaceCount = new int[eng.m_HidingPlaceArray.Length];
		for (int i = 0; i < enemies.GetCount(); i++)
		{
			Assert.False(enemies.Get(i).m_enemy.IsVisible());
			nPlaceCount[enemies.Get(i).m_enemy.GetPlace()]++;
		}
		for (int i = 0; i < nPlaceCount.Length; i++)
			Assert.True(nPlaceCount[i] <= eng.m_HidingPlaceArray[i].m_nEnemyCount);
		Assert.Equal(3, ActiveCount(eng.m_HeartArray));
		// The attacker starts with 3 hearts and 6 bullets shown.
		Assert.Equal(6, ActiveCount(eng.m_BulletArray));
		Assert.IsType<CAP_PlayerHumanController>(eng.GetPlayerActions());
		StandIn.Frames(150);
		Assert.True(eng.IsPaused());
		// While the help is shown, enemies 0 and 1 are never both out.
		Assert.False(enemies.Get(0).m_enemy.IsVisible() && enemies.Get(1).m_enemy.IsVisible());

		Host.Press("m_OkButton");
		StandIn.Frames(90);
		// Ninety frames after the help closes, enemy 1 is aiming.
		Assert.Equal(CapEnemyAction.Aim, enemies.Get(1).m_action);
	}

	// The hide gauge drains while hidden and forces the attacker out when empty; hidden, it can't
	// be hit.
	[Fact]
	public void AttackerHidesUnderTheGaugeAndIsNotHitWhileHidden()
	{
		CAP_Engine eng = Fort(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA, 0);
		CAP_PlayerActions player = eng.GetPlayerActions();
		Hold(eng.m_HideButton, POINTER_INFO.INPUT_EVENT.PRESS);
		StandIn.Frames(30);
		Assert.True(player.IsHidden());
		Assert.Equal("Hide", Anim(eng.m_Player));
		Assert.True(eng.m_GaugeSlider.gameObject.active);
		// Thirty frames spent hidden drain the gauge below 0.6.
		Assert.True(eng.m_GaugeSlider.Value < 0.6f);
		// A shot at the hidden attacker does not hit.
		eng.EnemyShoot();
		Assert.Equal(3, eng.m_Player.GetHeartLifeCount());

		// Thirty-three more frames empty the gauge and force the attacker out, where the next shot
		// takes a heart.
		StandIn.Frames(33);
		Assert.False(player.IsHidden());
		Assert.Equal("Show", Anim(eng.m_Player));
		eng.EnemyShoot();
		Assert.Equal(2, eng.m_Player.GetHeartLifeCount());
		Assert.Equal(2, ActiveCount(eng.m_HeartArray));
		// Releases the held button so that no press is left over.
		Hold(eng.m_HideButton, POINTER_INFO.INPUT_EVENT.RELEASE);
	}

	[Fact]
	public void EachShotTakesABulletAndTheLastOneStartsTheReload()
	{
		CAP_Engine eng = Fort(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA, 0);
		for (int i = 1; i <= 6; i++)
		{
			Tap(300, 300);
			Assert.Equal("Attack", Anim(eng.m_Player));
			// The 14 frames after each shot let the attack finish and take its bullet.
			StandIn.Frames(14);
			Assert.Equal(6 - i, eng.GetBulletCount());
			Assert.Equal(6 - i, ActiveCount(eng.m_BulletArray));
		}
		StandIn.Frames(2);
		// After the sixth shot the attacker hides to reload, and 45 frames later all 6 bullets are
		// back.
		Assert.True(eng.GetPlayerActions().IsHidden());
		Assert.Equal("ReloadBegin", Anim(eng.m_Player));
		StandIn.Frames(45);
		Assert.Equal(6, eng.GetBulletCount());
		Assert.Equal("ReloadEnd", Anim(eng.m_Player));
	}

	// Defenders appear with a warning, shoot, hide and move; shot, they die; the last one takes
	// the fort and the map gets the capture.
	[Fact]
	public void DefendersShootHideMoveAndDieAndTheLastOneGivesTheFort()
	{
		CAP_Engine eng = Fort(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA, 0);
		CAP_EnemyActionsArray enemies = eng.GetEnemyActions();
		CAP_EnemyActions first = enemies.Get(1);
		int nPlace = first.m_enemy.GetPlace();
		// After 75 frames enemy 1 aims with its warning shown; 30 frames later it shoots, which
		// hides the warning and takes a heart.
		StandIn.Frames(75);
		Assert.Equal(CapEnemyAction.Aim, first.m_action);
		Assert.True(first.m_enemy.m_WarningPs.gameObject.active);
		StandIn.Frames(30);
		Assert.Equal(CapEnemyAction.Shoot, first.m_action);
		Assert.False(first.m_enemy.m_WarningPs.gameObject.active);
		Assert.Equal(2, eng.m_Player.GetHeartLifeCount());
		StandIn.Frames(31);
		Assert.False(first.m_enemy.IsVisible());
		// Thirty-one frames after the shot the enemy is hidden and has moved to another hiding
		// place.
		Assert.NotEqual(nPlace, first.m_enemy.GetPlace());

		// For up to 600 frames, the test shoots the first enemy standing inside its own hit area
		// while bullets remain, one shot per scan, until the game ends.
		for (int n = 0; n < 600 && eng.GetState() == Engine.GAME_STATE.GS_PLAY; n++)
		{
			StandIn.Frame();
			for (int i = 0; i < enemies.GetCount(); i++)
			{
				CAP_Enemy enemy = enemies.Get(i).m_enemy;
				if (enemies.Get(i).Contains(new Vector2(enemy.GetX(), enemy.GetY())) && eng.GetBulletCount() > 0)
				{
					Tap(enemy.GetX(), enemy.GetY());
					StandIn.Frames(4);
					break;
				}
			}
		}
		// Killing the last defender wins the game and writes the capture into the context.
		Assert.Equal(Engine.GAME_STATE.GS_WIN, eng.GetState());
		Assert.Equal(0, enemies.GetAliveCount());
		Assert.Equal(FortResult.FR_Att_Complete, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
		StandIn.Frames(5);
		Assert.Equal("Win", Anim(eng.m_Player));
		StandIn.Frames(30);
		Host.Press("m_PopupButton");
		StandIn.Frame();
		Assert.Equal("Map", StandIn.LoadedScene);
		Assert.Equal(SceneFrom.From_Fort, GameSingleton.Instance.gameContext.m_FromScene);
	}

	// A computer attacker only stands there: a human defender's clicks on it take its hearts
	// down to the loss.
	[Fact]
	public void HumanDefenderShootsTheComputerAttackerDownToTheLastHeart()
	{
		CAP_Engine eng = Fort(ControllerMode.Ctrl_IA, ControllerMode.Ctrl_P1, 0);
		Assert.IsType<CAP_PlayerAIController>(eng.GetPlayerActions());
		Assert.False(eng.m_HideButton.gameObject.active);
		// A tap at (100, 300) misses the attacker and costs nothing.
		Tap(100, 300);
		Assert.Equal(3, eng.m_Player.GetHeartLifeCount());
		for (int i = 2; i >= 0; i--)
		{
			// Each tap at (512, 250) hits the attacker, and the 20 frames between taps let each
			// hit finish.
			Tap(512, 250);
			Assert.Equal(i, eng.m_Player.GetHeartLifeCount());
			StandIn.Frames(20);
		}
		// The third hit leaves no hearts and ends in a loss for the attacker.
		Assert.Equal(Engine.GAME_STATE.GS_LOSE, eng.GetState());
		Assert.Equal("Lose", Anim(eng.m_Player));
		Assert.Equal(FortResult.FR_Att_Defeat, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
	}

	// From the map (mini-games on): Title, new game with both sides human, raids, storm and
	// reinforcements off; a tap on each country, as ConflictTests does.
	static MapSpec StartMap()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		// Pressing South's controller and the three environment buttons makes South human and
		// turns raids, storm and reinforcements off.
		foreach (string s in new[] { "m_playBtn", "m_newBtn", "m_CtrlBtnSouth", "m_EnvBtnAttack", "m_EnvBtnWeather", "m_EnvBtnRenfort", "m_StartBtn" }) Host.Press(s);
		StandIn.Frames(3);
		Host.Press("m_OkButton");
		Host.Press("m_PopupButton");
		return Turn();
	}

	static MapSpec Turn()
	{
		MapSpec map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		// The same wait as in the map tests, but without the assert.
		for (int i = 0; i < 3000 && !(map.GetTurnStep() == MapTurnStep.Step_SelectArmy && map.m_SkipButton.controlIsEnabled); i++) StandIn.Frame();
		StandIn.Frame();
		return map;
	}

	static void Move(MapSpec map, params int[] nCountries)
	{
		foreach (int n in nCountries)
		{
			// Pivots are relative to the screen centre, hence the added 512 and 384.
			Vector3 v = map.GetCountry(n).m_Infos.m_vPivot;
			Tap(v.x + 512, v.y + 384);
		}
		StandIn.Frames(30);
	}

	static void Skip()
	{
		Host.Press("m_SkipButton");
		Turn();
	}

	static void Until(string sScene)
	{
		// Waits up to 3000 frames for the scene to load, then 3 more for it to start.
		for (int i = 0; i < 3000 && StandIn.LoadedScene != sScene; i++) StandIn.Frame();
		Assert.Equal(sScene, StandIn.LoadedScene);
		StandIn.Frames(3);
	}

	// The raid lost (the runner does nothing): back on the map the train goes on with North's gold.
	[Fact]
	public void ATrainPassingAnEnemyArmyIsRaidedInTrainAttackAndGoesOnWhenTheRaidFails()
	{
		MapSpec map = StartMap();
		// North moves from 1 to 0 and South from 6 to 5; North then passes its next turn.
		Move(map, 1, 0);
		Skip();
		Move(map, 6, 5);
		Skip();
		Skip();
		Move(map, 5, 1);	// a South army in Illinois, on North's line
		// North's gold is read before the skip that ends South's turn.
		int nNorth = GameSingleton.Instance.GetMapInfo().nNorthGold;
		// Ending South's turn runs the train, and the South army on its line raids it.
		Host.Press("m_SkipButton");
		Until("TrainAttack");
		Assert.Equal(ARMY_SIDE.AS_South, GameSingleton.Instance.gameContext.m_TrainInfo.AttackerSide);
		Host.Press("m_OkButton");
		while (ATT_Engine.Instance.GetState() == Engine.GAME_STATE.GS_PLAY) StandIn.Frame();
		StandIn.Frames(40);
		Host.Press("m_PopupButton");
		Until("Map");
		Turn();
		Assert.Equal(TrainResult.TR_Att_Defeat, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);
		// After the failed raid the train goes on, and North's gold rises by 2.
		Assert.Equal(nNorth + 2, GameSingleton.Instance.GetMapInfo().nNorthGold);
	}

	// The fort not taken (the attacker does nothing): back on the map the army is sent back.
	[Fact]
	public void AnArmyEnteringAnEnemyStationAttacksItInFortCaptureAndIsSentBackWhenItFails()
	{
		MapSpec map = StartMap();
		// North's army on country 2 moves onto country 1 to merge.
		Move(map, 2, 1);
		Host.Press("m_PopupButton");	// the merge, to leave Ohio's station empty
		StandIn.Frames(30);
		Skip();
		// South moves from 6 into Ohio's station, now empty, which starts the fort attack.
		Move(map, 6, 2);
		Until("FortCapture");
		Assert.Equal(ARMY_SIDE.AS_South, GameSingleton.Instance.gameContext.m_FortInfo.AttackerSide);
		Host.Press("m_OkButton");
		while (CAP_Engine.Instance.GetState() == Engine.GAME_STATE.GS_PLAY) StandIn.Frame();
		StandIn.Frames(40);
		Host.Press("m_PopupButton");
		Until("Map");
		// Six hundred frames let the map play out the failed attack.
		StandIn.Frames(600);
		MapInfo info = GameSingleton.Instance.GetMapInfo();
		Assert.Equal(FortResult.FR_Att_Defeat, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
		Assert.Equal(ARMY_SIDE.AS_North, info.GetCountrySide(2));
		// The attacker is back on country 6, where it started.
		Assert.Equal(6, info.ArmyArray[GameSingleton.Instance.gameContext.m_FortInfo.nArmyIdAtt].nMapId);
	}
}
