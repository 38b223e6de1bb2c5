// The host's screen: prints the active objects and presses UI controls by object name.
using System.Text;
using UnityEngine;

/// <summary>
/// Reads and drives the running scenes through their GameObjects alone. Both members skip anything
/// that OnScreen rejects.
/// </summary>
public static class HostScreen
{
	/// <summary>
	/// Returns the loaded scene's name, then one line for each GameObject that passes OnScreen.
	/// Each line starts with the object's name and adds its text, button state, sprite animation
	/// and position, a camera's render-texture size, a sprite's lower-left pixel, and any clips
	/// that are playing.
	/// </summary>
	public static string Look()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("== " + StandIn.LoadedScene);
		foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (!OnScreen(go)) continue;
			Vector3 v = go.transform.position;
			StringBuilder line = new StringBuilder(go.name);
			SpriteText st = go.GetComponent<SpriteText>();
			if (st != null) line.Append(" text=\"" + st.Text + "\"");
			UIButton btn = go.GetComponent<UIButton>();
			// A disabled control prints "[button disabled]". An enabled one prints "[button
			// active]" when its state is ACTIVE and "[button]" otherwise. Buttons skip the
			// animation and position part.
			if (btn != null) line.Append(btn.controlIsEnabled ? (btn.controlState == UIButton.CONTROL_STATE.ACTIVE ? " [button active]" : " [button]") : " [button disabled]");
			else
			{
				// The position adds half the screen size. On a 1024x768 screen, a sprite at world
				// (-100, 50) prints as "at 412,434".
				PackedSprite ps = go.GetComponent<PackedSprite>();
				UVAnimation anim = ps != null ? ps.GetCurAnim() : null;
				// When the current animation's name is empty, its index is printed instead.
				if (anim != null) line.Append(" anim=" + (string.IsNullOrEmpty(anim.name) ? anim.index.ToString() : anim.name));
				// where a sprite stands, in the screen position that "tap" takes
				if (ps != null) line.Append(" at " + Mathf.RoundToInt(v.x + Screen.width / 2) + "," + Mathf.RoundToInt(v.y + Screen.height / 2));
			}
			Camera cam = go.GetComponent<Camera>();
			if (cam != null && cam.targetTexture != null) line.Append(" renders into " + cam.targetTexture.width + "x" + cam.targetTexture.height);
			Sprite spr = go.GetComponent<Sprite>();
			// The pixel is printed only when it is not (0, 0).
			if (spr != null && spr.lowerLeftPixel != Vector2.zero) line.Append(" pixel=" + spr.lowerLeftPixel);
			foreach (AudioSource src in go.GetComponents<AudioSource>())
			{
				if (src.isPlaying && src.clip != null) line.Append(" playing=" + src.clip.name);
			}
			sb.AppendLine(line.ToString());
		}
		return sb.ToString();
	}

	// Active and not parked off the screen (a dismissed panel, a hidden popup).
	public static bool OnScreen(GameObject go)
	{
		Vector3 v = go.transform.position;
		// The object must be active, its renderer enabled, and both its x and y within half of
		// UIPanel.OFF_SCREEN of the origin.
		return go.active && go.renderer.enabled && Mathf.Abs(v.x) < UIPanel.OFF_SCREEN / 2 && Mathf.Abs(v.y) < UIPanel.OFF_SCREEN / 2;
	}

	/// <summary>
	/// Calls StandIn.StartPending first, then looks the object up by name. It returns false when
	/// the object does not exist, fails OnScreen, or has no UIButton. Otherwise it sends a TAP
	/// event straight to the button's OnInput and returns true.
	/// </summary>
	public static bool Press(string sName)
	{
		StandIn.StartPending();
		GameObject go = GameObject.Find(sName);
		UIButton btn = go != null && OnScreen(go) ? go.GetComponent<UIButton>() : null;
		if (btn == null) return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		btn.OnInput(ref ptr);
		return true;
	}
}
