// The host's screen: prints the active objects and presses UI controls by object name.
using System.Text;
using UnityEngine;

public static class HostScreen
{
	public static string Look()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("== " + StandIn.LoadedScene);
		foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (!go.active) continue;
			StringBuilder line = new StringBuilder(go.name);
			SpriteText st = go.GetComponent<SpriteText>();
			if (st != null) line.Append(" text=\"" + st.Text + "\"");
			UIButton btn = go.GetComponent<UIButton>();
			if (btn != null) line.Append(btn.controlIsEnabled ? " [button]" : " [button disabled]");
			else
			{
				PackedSprite ps = go.GetComponent<PackedSprite>();
				if (ps != null && ps.CurAnimIndex >= 0) line.Append(" anim=" + ps.CurAnimIndex);
			}
			AudioSource src = go.GetComponent<AudioSource>();
			if (src != null && src.isPlaying && src.clip != null) line.Append(" playing=" + src.clip.name);
			sb.AppendLine(line.ToString());
		}
		return sb.ToString();
	}

	public static bool Press(string sName)
	{
		GameObject go = GameObject.Find(sName);
		UIButton btn = go != null ? go.GetComponent<UIButton>() : null;
		if (btn == null) return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		btn.OnInput(ref ptr);
		return true;
	}
}
