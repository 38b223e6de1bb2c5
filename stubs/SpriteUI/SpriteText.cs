// Part of the stand-in for the sprite/UI library: SpriteText, a text label whose sizes are computed from its text.
using System;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type { Left, Center, Right }

	public string text = "";
	public Color color = Color.white;
	public Alignment_Type alignment = Alignment_Type.Left;
	public TextAsset font;
	public float maxWidth = 0f;
	public bool pixelPerfect = false;
	public float characterSize = 20f;
	public float lineSpacing = 1.1f;
	public Camera renderCamera;
	Material m_fontMaterial;
	Rect3D m_clippingRect;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Rect3D ClippingRect { get { return m_clippingRect; } set { m_clippingRect = value; } }

	// Width of the longest line: characters * characterSize * 0.6.
	public float TotalWidth
	{
		get
		{
			int longest = 0;
			foreach (string line in Lines()) longest = Math.Max(longest, line.Length);
			return longest * characterSize * 0.6f;
		}
	}

	/// <summary>
	/// Only '\n' breaks lines here, and maxWidth wraps nothing, unlike the library's SpriteText,
	/// which wraps long lines at maxWidth.
	/// </summary>
	public int GetDisplayLineCount() { return Lines().Length; }

	public void SetAlignment(Alignment_Type a) { alignment = a; }
	public void SetColor(Color c) { color = c; }
	public void SetFont(TextAsset newFont, Material fontMaterial) { font = newFont; m_fontMaterial = fontMaterial; }
	public void SetCamera(Camera c) { renderCamera = c; }

	string[] Lines() { return string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n'); }
}
