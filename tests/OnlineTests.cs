using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Online play: two example processes as two machines on one LAN (../shared/lan-pair), each fed its commands
// with real pauses between them; then the rules the jobs rest on, in this process.
public class OnlineTests
{
	static readonly string s_Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	static readonly string s_LanPair = Path.GetFullPath(Path.Combine(s_Root, "../shared/lan-pair"));
	static readonly string s_Why = WhyNoLan();

	const string HOST = "press m_OnlineBtn;press m_profile1Btn;press m_newBtn;press m_MultiLocalBtn;frames 2;press m_StartBtn;frames 3";
	const string BROWSE = "press m_OnlineBtn;press m_OnlineJoinBtn";

	// Skipped, with the reason, where lan-pair can't make its two machines.
	public class LanFact : FactAttribute
	{
		public LanFact() { Skip = s_Why; }
	}

	static string WhyNoLan()
	{
		if (!File.Exists(s_LanPair)) return "lan-pair is not at " + s_LanPair;
		return Pair("true", "true") == null ? "lan-pair can't make network namespaces on this machine" : null;
	}

	// One side: its commands (';' between them; "sleep N" pauses, "at N" waits until N s after this side's start),
	// killed after nKillAfter seconds if > 0.
	static string Side(string sCmds, int nKillAfter = 0)
	{
		string sFeed = "t0=$(date +%s%N); at() { local w=$(( t0 + $1 * 1000000000 - $(date +%s%N) )); [ $w -le 0 ] || sleep $((w / 1000000000)).$(printf %09d $((w % 1000000000))); }; "
			+ string.Join("; ", sCmds.Split(';').Select(c => c.StartsWith("sleep") || c.StartsWith("at ") ? c : "echo '" + c + "'"));
		string sGame = "PERSISTENT_DATA_PATH=$(mktemp -d) dotnet '" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "' < <(" + sFeed + ")";
		return nKillAfter > 0 ? sGame + " & p=$!; sleep " + nKillAfter + "; kill -9 $p" : sGame;
	}

	// The output of both sides ("A| ", "B| " lines), or null if lan-pair failed.
	static string Pair(string sA, string sB)
	{
		ProcessStartInfo psi = new ProcessStartInfo(s_LanPair) { RedirectStandardOutput = true, UseShellExecute = false };
		psi.ArgumentList.Add(sA);
		psi.ArgumentList.Add(sB);
		using (Process p = Process.Start(psi))
		{
			string sOut = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return p.ExitCode == 0 ? sOut : null;
		}
	}

	// The screens one side printed (look), in order, each starting with its scene name.
	static string[] Looks(string sOut, char cSide)
	{
		string sMine = string.Join("\n", sOut.Split('\n').Where(l => l.StartsWith(cSide + "| ")).Select(l => l.Substring(3)));
		return sMine.Split("== ").Skip(1).ToArray();
	}

	[LanFact]
	public void HostWaitsCancelsAndHostsAgain()
	{
		string sOut = Pair(Side(HOST + ";look;at 5;press m_PopupButton;look;at 7;press m_StartBtn;look;at 10"),
			Side(BROWSE + ";at 2;frames 1;press RefreshBtn;look;at 5;frames 40;press RefreshBtn;look;at 8;frames 1;press RefreshBtn;look;press CancelBtn"));

		string[] host = Looks(sOut, 'A'), browser = Looks(sOut, 'B');
		Assert.Equal(new[] { true, false, true }, host.Select(s => s.Contains("InfoPopup(Clone)")));
		Assert.Equal(new[] { true, false, true }, browser.Select(s => s.Contains("ShopBtnPrefab(Clone)")));
	}

	[LanFact]
	public void BrowserListsTheGameWithItsSettingsAndAFailedJoinShowsItsPopup()
	{
		string sOut = Pair(Side(HOST + ";at 5;press m_PopupButton;at 9"),
			Side(BROWSE + ";at 3;frames 1;press RefreshBtn;look;at 5;press ShopBtnPrefab(Clone);sleep 1;frames 2;look;press m_PopupButton;look"));

		string[] browser = Looks(sOut, 'B');
		Assert.Matches("DateLabel text=\"1861\"\nTacticPs anim=1.*\nWeatherPs anim=0.*\nRenfortPs anim=0.*\nAttackPs anim=0.*\nflag anim=1.*\nArmy anim=4.*\nDiff.*\nflag anim=0.*\nArmy anim=1.*\nDiff.*\nShopBtnPrefab\\(Clone\\) \\[button\\]", browser[0]);
		Assert.Contains("B| Could not connect to server: ConnectionFailed", sOut);
		Assert.Contains("InfoPopup(Clone)", browser[1]);
		Assert.DoesNotContain("InfoPopup(Clone)", browser[2]);
		Assert.Contains("RefreshBtn [button]", browser[2]);
	}

	[LanFact]
	public void AnUndecodableAnnounceLeavesTheBrowserListening()
	{
		string sOut = Pair("sleep 5; printf '10.77.0.9;true;x;1;2;3;true' > /dev/udp/10.77.0.2/6767; " + Side(HOST + ";at 8"),
			Side(BROWSE + ";at 9;frames 1;press RefreshBtn;look"));

		Assert.Contains("ShopBtnPrefab(Clone)", Looks(sOut, 'B')[0]);
	}

	// Both players on the new game's map, the help popup closed by both; then the intro popup, pressed by each in turn.
	const string MAP_HOST = HOST + ";at 4;frames 2;at 5;frames 30;at 7;frames 10;press m_OkButton;at 9;frames 10;at 11;press m_PopupButton;at 13;frames 90";
	const string MAP_JOIN = BROWSE + ";at 3;frames 1;press RefreshBtn;press ShopBtnPrefab(Clone);at 4;frames 2;at 5;frames 30;at 7;frames 10;press m_OkButton;at 9;frames 10;at 11;frames 10;look;press m_PopupButton;at 13;frames 10";

	[LanFact]
	public void BothLoadTheMapAndASharedPopupActsWhenBothPressed()
	{
		string sOut = Pair(Side(MAP_HOST + ";look;at 16"), Side(MAP_JOIN + ";look"));

		string[] join = Looks(sOut, 'B');
		Assert.Contains("m_PopupButton [button]\nText text=\"\"\nTooglePs", join[0]);	// the host has pressed
		Assert.All(new[] { Looks(sOut, 'A')[0], join[1] }, s => Assert.Matches("^Map(?s)(?!.*(InfoPopup|HelpPopup)\\(Clone\\)).*TrainPrefab", s));
	}

	// The same, without the map's events (attacks, weather, reinforcements).
	static readonly string QUIET_HOST = MAP_HOST.Replace("press m_StartBtn", "press m_EnvBtnAttack;press m_EnvBtnWeather;press m_EnvBtnRenfort;press m_StartBtn");

	// The lines of the armies, owners, date and gold on a screen.
	static string[] Board(string sLook)
	{
		return sLook.Split('\n').Where(l => l.Contains("Army") || l.Contains("Flag") || l.StartsWith("m_Gold") || l.StartsWith("m_DateText")).ToArray();
	}

	[LanFact]
	public void TheHostAndTheJoinedPlayerEachPlayTheirSide()
	{
		string sOut = Pair(Side(MAP_HOST + ";frames 600;tap 412 564;frames 10;tap 412 384;frames 200;press m_SkipButton;at 18;frames 900;at 26;frames 30;at 28;frames 300;look;at 32"),
			Side(MAP_JOIN + ";at 24;frames 10;tap 612 204;frames 15;at 26;tap 412 204;frames 5;at 30;frames 30;look"));

		string[] host = Board(Looks(sOut, 'A').Last()), join = Board(Looks(sOut, 'B').Last());
		Assert.Equal(host, join);
		Assert.Contains("NorthArmyPrefab(Clone) anim=0 at 412,384", host);	// the host's move
		Assert.Contains("SouthArmyPrefab(Clone) anim=0 at 412,204", host);	// the joined player's
		Assert.Contains("KentuckyFlag anim=AS_North at 412,384", host);
	}

	[LanFact]
	public void AnOnlineBattleShowsTheSameUnitsAndTheJoinedPlayerCommandsItsSide()
	{
		// Without the map's events; Ohio's army attacks Tennessee's.
		string sOut = Pair(Side(QUIET_HOST + ";frames 600;tap 612 564;frames 10;tap 612 384;frames 300;at 17;frames 60;at 20;frames 30;at 22;frames 30;press m_OkButton;at 24;frames 60;at 26;frames 10;at 28;frames 60;look;at 32"),
			Side(MAP_JOIN + ";at 16;frames 30;at 19;frames 30;at 21;frames 30;at 22;frames 30;press m_OkButton;at 24;frames 10;tap 920 135;frames 2;at 26;tap 820 135;frames 2;at 29;frames 10;look"));

		string[] host = Looks(sOut, 'A').Last().Split('\n').Where(l => l.Contains("(Clone) anim")).ToArray();
		Assert.StartsWith("Battle", Looks(sOut, 'B').Last());
		Assert.Equal(host, Looks(sOut, 'B').Last().Split('\n').Where(l => l.Contains("(Clone) anim")));
		Assert.Contains("SouthCav(Clone) anim=0 at 820,151", host);	// the joined player's order
	}

	[LanFact]
	public void AnOnlineMiniGameShowsTheSameEnemiesOnBoth()
	{
		// FortCapture: Ohio's army merges into Illinois (the host confirms alone); Tennessee's, the joined player's, enters Ohio's station.
		string sFort = Pair(Side(QUIET_HOST + ";frames 600;tap 612 564;frames 10;tap 412 564;frames 30;at 17;frames 10;press m_PopupButton;frames 30;at 20;frames 30;press m_SkipButton;at 21;frames 900;at 30;frames 30;at 32;frames 300;at 34;frames 30;at 36;frames 30;at 38;frames 10;press m_OkButton;at 39;frames 60;look;at 43"),
			Side(MAP_JOIN + ";at 28;frames 10;tap 612 384;frames 15;at 30;tap 612 564;frames 5;at 34;frames 30;at 35;frames 30;press m_OkButton;at 37;frames 30;at 39;frames 30;at 40;frames 10;look"));
		// TrainAttack: Illinois' army leaves for Kansas; Tennessee's goes by Kentucky to Illinois, on North's line, and North's
		// train meets it. Both look behind the help, before the train moves; both close it, and the joined player's runner jumps;
		// the joined player runs on alone, past where the enemies jump, then the host runs until one of its enemies jumps.
		string sTrain = Pair(Side(QUIET_HOST + ";frames 600;tap 412 564;frames 10;tap 212 564;frames 30;at 17;press m_SkipButton;frames 900;at 28;frames 30;at 30;frames 300;at 34;frames 900;press m_SkipButton;frames 900;at 54;frames 30;at 56;frames 300;at 60;frames 900;at 72;frames 10;at 74;frames 10;at 76;look;press m_OkButton;at 79;frames 3;at 84;frames 5;look;at 86;frames 80;look;at 90"),
			Side(MAP_JOIN + ";at 26;frames 30;tap 612 384;frames 15;at 28;tap 412 384;frames 5;at 32;frames 30;press m_SkipButton;frames 5;at 52;frames 30;tap 412 384;frames 15;at 54;tap 412 564;frames 5;at 58;frames 30;press m_SkipButton;frames 5;at 67;frames 30;at 70;frames 30;at 73;frames 10;at 75;frames 10;look;at 77;press m_OkButton;frames 3;at 80;frames 3;key Space;frames 2;at 82;frames 120;look;at 88;frames 10;look"));

		foreach (var (sOut, sScene, n) in new[] { (sFort, "FortCapture", 1), (sTrain, "TrainAttack", 3) })
		{
			string[] host = Looks(sOut, 'A')[^n].Split('\n').Where(l => l.StartsWith("m_Enemy(Clone)")).ToArray();
			Assert.StartsWith(sScene, Looks(sOut, 'B')[^n]);
			Assert.NotEmpty(host);
			Assert.Equal(host, Looks(sOut, 'B')[^n].Split('\n').Where(l => l.StartsWith("m_Enemy(Clone)")));
		}
		Assert.Contains("m_Player anim=Jump", Looks(sTrain, 'A')[^2]);	// the joined player's jump, on the host's runner
		Assert.DoesNotContain("m_Enemy(Clone) anim=Jump", Looks(sTrain, 'B')[^2]);	// its enemies wait for the host's
		string[] hostJump = Looks(sTrain, 'A').Last().Split('\n').Where(l => l.StartsWith("m_Enemy(Clone)")).ToArray();
		int nJump = Array.FindIndex(hostJump, l => l.Contains("anim=Jump"));
		Assert.True(nJump >= 0);
		Assert.Contains("anim=Jump", Looks(sTrain, 'B').Last().Split('\n').Where(l => l.StartsWith("m_Enemy(Clone)")).ElementAt(nJump));
	}

	[LanFact]
	public void OptionsFromTheMapMenuWaitForBothAndShareTheHelpChoice()
	{
		string sOut = Pair(Side(MAP_HOST + ";frames 600;press m_MenuButton;frames 5;press m_OptionsBtn;frames 3;at 17;frames 30;press m_HelpBtn;frames 2;press m_BackBtn;frames 2;at 20;frames 30;at 21;frames 30;look;at 24"),
			Side(MAP_JOIN + ";at 16;frames 30;at 18;frames 30;look;press m_BackBtn;frames 2;at 20;frames 30;at 21;frames 30;look"));

		string[] join = Looks(sOut, 'B');
		Assert.StartsWith("Options", join[1]);
		Assert.Contains("m_HelpPs anim=0", join[1]);	// the host's choice
		Assert.Contains("TooglePs", join[1]);	// the host's back press
		Assert.StartsWith("Map", join[2]);
		Assert.StartsWith("Map", Looks(sOut, 'A').Last());
	}

	[LanFact]
	public void ALostPlayerShowsThePopupThenTitle()
	{
		string sOut = Pair(Side(HOST + ";at 4;frames 2;at 5;frames 30;at 9;frames 2;look;press m_PopupButton;frames 2;look"),
			Side(BROWSE + ";at 3;frames 1;press RefreshBtn;press ShopBtnPrefab(Clone);at 4;frames 2;at 5;frames 30;sleep 10", 7));

		string[] host = Looks(sOut, 'A');
		Assert.StartsWith("Map", host[0]);
		Assert.Contains("m_PopupButton [button]", host[0]);
		Assert.StartsWith("Title", host[1]);
	}

	[Fact]
	public void ServerInfoTextCarriesSevenFields()
	{
		ServerInfo info = ServerInfo.DecodeString(new ServerInfo("10.77.0.1", true, 9, 1, 2, 5, false).GetEncodedString());

		Assert.Equal("10.77.0.1;true;9;1;2;5;false", info.GetEncodedString());
		Assert.Null(ServerInfo.DecodeString(""));
		Assert.Null(ServerInfo.DecodeString("10.77.0.1;true;9;1;2;5"));
	}

	[Fact]
	public void ASharedPopupActsWhenBothPressedOrTheOwnerHas()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton gs = GameSingleton.Instance;
		gs.m_bIsOnlineGame = true;
		typeof(UDPConnection).GetField("youServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gs.m_UDPServer, true);
		int nDone = 0, nRefused = 0;

		gs.ShowInfoText(true, () => nDone++, "both", false, false, true);
		UnityEngine.StandIn.Frame();	// the popup's Start
		Host.Press("m_PopupButton");
		Assert.Equal(0, nDone);
		gs.m_NetLvlLoad.AddOnePopupPressRPC(true);	// the client's press, as it arrives
		Assert.Equal(1, nDone);

		gs.ShowInfoText(true, () => nDone++, "owner", false, true, true);
		Host.Press("m_PopupButton");
		Assert.Equal(2, nDone);

		gs.ShowYesNoPopup(true, "both", () => nDone++, () => nRefused++, false, false, true);
		Host.Press("m_PopupButton");
		gs.m_NetLvlLoad.AddOnePopupPressRPC(false);
		Assert.Equal(new[] { 2, 1 }, new[] { nDone, nRefused });

		// A refusal counts for its own popup only.
		gs.ShowInfoText(true, () => nDone++, "owner", false, true, true);
		Host.Press("m_PopupButton");
		gs.ShowYesNoPopup(true, "both", () => nDone++, () => nRefused++, false, false, true);
		gs.m_NetLvlLoad.AddOnePopupPressRPC(false);
		gs.ShowYesNoPopup(true, "both", () => nDone++, () => nRefused++, false);
		Host.Press("m_PopupButton");
		gs.m_NetLvlLoad.AddOnePopupPressRPC(true);
		Assert.Equal(new[] { 4, 1 }, new[] { nDone, nRefused });
	}

	[Fact]
	public void TheHostRepairsTheMovesALostGameLeftHalfDone()
	{
		Host.NewSaveFolder();
		Host.StartTitle();
		GameSingleton gs = GameSingleton.Instance;
		MapInfo mi = gs.GetMapInfo();
		mi.LoadFile("Map/MapSave_1861");
		ArmyInfo fortAtt = mi.ArmyArray.First(a => a.nMapId == 1), battleAtt = mi.ArmyArray.First(a => a.nMapId == 7), def = mi.ArmyArray.First(a => a.nMapId == 3);
		int nArmies = mi.ArmyArray.Length;
		// Illinois' army was attacking the fort of Kentucky; Virginia's had wiped out Pennsylvania's, which still stands there.
		fortAtt.nMapId = 5;
		fortAtt.bAlreadyPlay = true;
		gs.gameContext.m_FortInfo.nMapId = 5;
		gs.gameContext.m_FortInfo.nMapIdFrom = 1;
		battleAtt.nMapId = 3;
		def.nArt = def.nCav = def.nInf = 0;
		GameContext.BattleInfo bi = gs.gameContext.m_BattleInfo;
		bi.nMapId = 3;
		bi.nMapIdFrom = 7;
		bi.AttackerSide = ARMY_SIDE.AS_South;
		bi.nArmyIdAtt = System.Array.IndexOf(mi.ArmyArray, battleAtt);
		bi.nArmyIdDef = System.Array.IndexOf(mi.ArmyArray, def);

		gs.CleanSaveWithDisconnect();

		Assert.Equal(new object[] { 1, false }, new object[] { fortAtt.nMapId, fortAtt.bAlreadyPlay });
		Assert.Equal(new object[] { ARMY_SIDE.AS_South, true, nArmies - 1 }, new object[] { mi.GetCountrySide(3), battleAtt.bAlreadyPlay, mi.ArmyArray.Length });
		Assert.DoesNotContain(def, mi.ArmyArray);
	}
}
