// Stand-in for the game's score server beside the web build's page (addscore.php, getscore.php), not for the engine.
// On a web player WWW asks it for these relative URLs. It keeps the last posted score per user id in scores.txt under
// persistentDataPath and answers the user's score ("" when none).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	internal static class ScoreServer
	{
		// The answer, or null when the URL is not one of its pages.
		internal static string Answer(string sUrl)
		{
			string[] sParts = sUrl.Split('?');
			if (!Application.isWebPlayer || (sParts[0] != "addscore.php" && sParts[0] != "getscore.php")) return null;
			Dictionary<string, string> args = new Dictionary<string, string>();
			foreach (string sArg in (sParts.Length > 1 ? sParts[1] : "").Split('&'))
			{
				string[] kv = sArg.Split('=');
				if (kv.Length == 2) args[kv[0]] = kv[1];
			}
			string sFile = Path.Combine(Application.persistentDataPath, "scores.txt");
			Dictionary<string, string> scores = new Dictionary<string, string>();
			if (File.Exists(sFile))
				foreach (string sLine in File.ReadAllLines(sFile)) scores[sLine.Split(';')[0]] = sLine.Split(';')[1];
			string sId, sScore;
			if (!args.TryGetValue("id", out sId)) return "";
			if (sParts[0] == "addscore.php" && args.TryGetValue("score", out sScore))
			{
				scores[sId] = sScore;
				List<string> sLines = new List<string>();
				foreach (KeyValuePair<string, string> kv in scores) sLines.Add(kv.Key + ";" + kv.Value);
				File.WriteAllLines(sFile, sLines);
			}
			return scores.TryGetValue(sId, out sScore) ? sScore : "";
		}
	}
}
