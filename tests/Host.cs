using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, in a fresh process state with its own save folder.
public static class Host
{
	public static string NewSaveFolder()
	{
		string sDir = Path.Combine(Path.GetTempPath(), "soldat-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", sDir);
		return sDir;
	}

	// Restarts the game at Title, keeping the save folder (a new run of the game).
	public static MNU_Title StartTitle()
	{
		StandIn.Reset();
		// A new process starts the language manager's one-time setup again.
		LangManager.m_bIsInitialized = false;
		typeof(LangManager).GetField("m_bIsInitializing", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
		StandIn.LoadScene("Title");
		StandIn.Frame();
		return (MNU_Title)UnityEngine.Object.FindObjectsOfType(typeof(MNU_Title))[0];
	}

	public static void Press(string sName)
	{
		Assert.True(HostScreen.Press(sName), "no control " + sName + " on screen");
		StandIn.Frame();
	}
}
