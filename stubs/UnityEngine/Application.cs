// Part of the stand-in for the Unity engine: Application, Screen, SystemInfo, Time, Debug and their enums.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WiiPlayer = 6, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, FlashPlayer = 15
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
		Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
		Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 40
	}

	public partial class Application
	{
		// At the end of the frame: every scene object not kept by DontDestroyOnLoad goes, then the host's builder runs.
		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static string loadedLevelName { get { return Engine.s_loadedLevel; } }

		public static void Quit() { Engine.s_quit = true; }

		// A desktop player, unless the host starts as a web player (StandIn.Platform).
		internal static RuntimePlatform s_platform = RuntimePlatform.WindowsPlayer;
		public static RuntimePlatform platform { get { return s_platform; } }
		internal static bool isWebPlayer { get { return s_platform == RuntimePlatform.WindowsWebPlayer || s_platform == RuntimePlatform.OSXWebPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		// Logged; on a web player the page that hosts it (FacebookPage) receives the call.
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
			if (isWebPlayer) FacebookPage.Call(functionName, args ?? new object[0]);
		}

		// PERSISTENT_DATA_PATH, else save/ under the current folder; created when asked for.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "save");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
	}

	// The player's screen is a fixed 1024 x 768.
	public partial class Screen
	{
		static bool s_fullScreen;

		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool fullScreen { get { return s_fullScreen; } set { s_fullScreen = value; } }
		// Only the full-screen flag is taken: the size stays 1024 x 768.
		public static void SetResolution(int width, int height, bool fullscreen) { s_fullScreen = fullscreen; }

		internal static void ResetState() { s_fullScreen = false; }
	}

	public partial class SystemInfo
	{
		public static bool supportsRenderTextures { get { return true; } }
	}

	// A frame lasts a fixed 1/30 s of game time, so that runs are repeatable.
	public partial class Time
	{
		public static float time { get { return (float)Engine.s_time; } }
		public static float deltaTime { get { return (float)(Engine.DeltaTime * Engine.s_timeScale); } }
		public static float timeScale { get { return Engine.s_timeScale; } set { Engine.s_timeScale = value; } }
		public static float realtimeSinceStartup { get { return (float)Engine.s_realtime; } }
		public static int frameCount { get { return Engine.s_frame; } }
	}

	// One line on standard output per call.
	public partial class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) { Write("Exception: ", null); return; }
			while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
			string where = "";
			StackFrame frame = new StackTrace(exception, false).GetFrame(0);
			MethodBase method = frame != null ? frame.GetMethod() : null;
			if (method != null) where = " (at " + (method.DeclaringType != null ? method.DeclaringType.Name + "." : "") + method.Name + ")";
			Write("Exception: ", exception.GetType().FullName + ": " + exception.Message + where);
		}

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\\n"));
		}
	}
}
