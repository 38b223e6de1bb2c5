// Part of the stand-in for the sprite/UI library: the sprite classes (SpriteRoot, SpriteBase, PackedSprite, Sprite) and their animations.
using System;
using UnityEngine;

// The animation a sprite is playing, as GetCurAnim() reports it (a snapshot of the sprite's state).
public class UVAnimation
{
	public string name;
	public int index;
	int m_curFrame, m_frameCount;

	public UVAnimation(string name, int index, int curFrame, int frameCount)
	{
		this.name = name; this.index = index; m_curFrame = curFrame; m_frameCount = frameCount;
	}

	public int GetCurPosition() { return m_curFrame; }
	public int GetFrameCount() { return m_frameCount; }
}

[Serializable]
public class UVAnimation_Auto
{
	public string name;
	public Vector2 start;
}

[Serializable]
public class UVAnimation_Multi
{
	public string name;
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];
	public Vector2[] uvFrames = new Vector2[0];

	// Builds the frame list from the clips' start pixels (no texture coordinates here).
	public Vector2[] BuildUVAnim(SpriteRoot s)
	{
		uvFrames = new Vector2[clips.Length];
		for (int i = 0; i < clips.Length; i++)
			uvFrames[i] = clips[i] != null ? clips[i].start : Vector2.zero;
		return uvFrames;
	}
}

public class SpriteRoot : MonoBehaviour
{
	public float width, height;
	public Vector3 offset = Vector3.zero;
	public Color color = Color.white;
	public Camera renderCamera;
	Rect3D m_clippingRect;

	public Vector3 TopLeft { get { return new Vector3(offset.x - width / 2f, offset.y + height / 2f, 0f); } }
	public Vector3 BottomRight { get { return new Vector3(offset.x + width / 2f, offset.y - height / 2f, 0f); } }
	public Rect3D ClippingRect { get { return m_clippingRect; } set { m_clippingRect = value; } }

	public void SetSize(float w, float h) { width = w; height = h; }
	public void SetColor(Color c) { color = c; }
	public void SetCamera() { SetCamera(renderCamera); }
	public void SetCamera(Camera c) { renderCamera = c; }
}

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	// Every animation runs for this placeholder length of game time, in FRAME_COUNT frames.
	internal const float ANIM_LENGTH = 0.5f;
	internal const int FRAME_COUNT = 15;

	string[] m_animNames = new string[0];	// replaced, never changed in place (clones may share it)
	int m_curAnim = -1, m_curFrame;
	float m_elapsed;
	bool m_animating;
	internal bool m_paused;
	AnimCompleteDelegate m_animCompleteDelegate;
	AnimFrameDelegate m_animFrameDelegate;

	public int CurAnimIndex { get { return m_curAnim; } }

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { m_animCompleteDelegate = del; }
	public void SetAnimFrameDelegate(AnimFrameDelegate del) { m_animFrameDelegate = del; }

	public void PlayAnim(int index)
	{
		if (index < 0) return;
		if (index >= m_animNames.Length)
		{
			string[] names = new string[index + 1];
			Array.Copy(m_animNames, names, m_animNames.Length);
			m_animNames = names;
		}
		m_curAnim = index; m_curFrame = 0; m_elapsed = 0f; m_animating = true; m_paused = false;
	}

	/// <summary>
	/// In this stub an unknown name is appended to the name list and played, so any name plays. The
	/// library plays only animations that are defined on the sprite.
	/// </summary>
	public void PlayAnim(string name)
	{
		int index = Array.IndexOf(m_animNames, name);
		if (index < 0)
		{
			index = m_animNames.Length;
			string[] names = new string[index + 1];
			Array.Copy(m_animNames, names, index);
			names[index] = name;
			m_animNames = names;
		}
		PlayAnim(index);
	}

	public bool IsAnimating() { return m_animating; }

	public UVAnimation GetCurAnim()
	{
		if (m_curAnim < 0) return null;
		return new UVAnimation(m_animNames[m_curAnim], m_curAnim, m_curFrame, FRAME_COUNT);
	}

	internal void StopAnimation() { m_animating = false; m_paused = false; }

	protected void Update()
	{
		if (!m_animating || m_paused) return;
		m_elapsed += Time.deltaTime;
		int frame = Math.Min(FRAME_COUNT - 1, (int)(m_elapsed / ANIM_LENGTH * FRAME_COUNT));
		if (frame != m_curFrame)
		{
			m_curFrame = frame;
			if (m_animFrameDelegate != null) m_animFrameDelegate(this, frame);
		}
		if (m_elapsed >= ANIM_LENGTH)
		{
			m_animating = false;
			if (m_animCompleteDelegate != null) m_animCompleteDelegate(this);
		}
	}
}

public class AutoSpriteBase : SpriteBase
{
}

public class PackedSprite : AutoSpriteBase
{
}

public class Sprite : SpriteBase
{
	public UVAnimation_Multi[] animations = new UVAnimation_Multi[0];
	public Vector2 lowerLeftPixel;
	public Texture2D texture;
	public Rect uvRect;

	public void SetLowerLeftPixel(int x, int y) { lowerLeftPixel = new Vector2(x, y); }
	public void SetTexture(Texture2D tex) { texture = tex; }
	public void SetUVs(Rect uv) { uvRect = uv; }
}
