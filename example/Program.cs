// The host's part: plays the Unity player for the game. Loads "Title", then reads commands from
// standard input until "quit" or the end of input (see README).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] sOptions)
	{
		if (Array.IndexOf(sOptions, "--webplayer") >= 0) StandIn.Platform = RuntimePlatform.WindowsWebPlayer;
		Scenes.Register();
		StandIn.LoadScene("Title");
		StandIn.Frame();
		// The online game's announce goes to the LAN's broadcast address (UDPConnection's setting), else to this machine.
		GameSingleton.Instance.m_UDPServer.ip_broadcast = Environment.GetEnvironmentVariable("LAN_BROADCAST") ?? "127.0.0.1";
		string sLine;
		while ((sLine = Console.ReadLine()) != null && !StandIn.QuitRequested)
		{
			string[] args = sLine.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0) continue;
			if (args[0] == "quit") break;
			if (!Run(args)) Console.WriteLine("? " + sLine);
		}
		if (StandIn.QuitRequested) Console.WriteLine("Application quit");
		// The player ends: every object is destroyed (OnDestroy closes the game's sockets), as Unity does on quit.
		StandIn.Reset();
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static bool Run(string[] args)
	{
		switch (args[0])
		{
			case "frames": StandIn.Frames(int.Parse(args[1])); return true;
			case "wait": StandIn.Frames(Mathf.CeilToInt(F(args[1]) * 30)); return true;
			case "look": Console.Write(HostScreen.Look()); return true;
			case "press":
				if (!HostScreen.Press(args[1])) Console.WriteLine("no active control " + args[1]);
				StandIn.Frame();
				return true;
			case "tap":
				Vector3 v = new Vector3(F(args[1]), F(args[2]), 0);
				StandIn.SetMouse(v, true, true, true);
				StandIn.Frame();
				return true;
			case "key":
				StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1]));
				StandIn.Frame();
				return true;
			case "button":
				StandIn.SetButton(args[1], true, true, false);
				StandIn.Frame();
				for (int i = args.Length > 2 ? Mathf.CeilToInt(F(args[2]) * 30) : 0; i > 1; i--)
				{
					StandIn.SetButton(args[1], false, true, false);
					StandIn.Frame();
				}
				StandIn.SetButton(args[1], false, false, true);
				StandIn.Frame();
				return true;
			case "facebook":
				Scenes.UseFacebook((n, b, s) => Console.WriteLine("facebook event " + n + " " + b + " \"" + s + "\""), args.Length > 1 ? args[1] : null);
				StandIn.Frame();
				return true;
			case "pieces":
				Scenes.BuildPieces(args[1], args[2], () => Console.WriteLine("hidden gag"));
				StandIn.Frame();
				return true;
			case "board":
				Scenes.Board(args[1]);
				Console.Write(HostScreen.Look());
				return true;
			case "axis":
				StandIn.SetAxis(args[1], F(args[2]));
				StandIn.Frame();
				return true;
		}
		return false;
	}
}
