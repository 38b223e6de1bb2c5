// Part of the stand-in for the sprite/UI library: SuperSprite, an animation made of a sequence of sprite animations.
using System;
using UnityEngine;

[Serializable]
public class SuperSpriteAnimElement
{
	public string animName;
	public AutoSpriteBase sprite;
}

[Serializable]
public class SuperSpriteAnim
{
	public string name;
	public SuperSpriteAnimElement[] spriteAnims = new SuperSpriteAnimElement[0];
	public int loopCycles = 0;		// -1: the animation loops until another one is played
	internal int curAnim;

	// Index of the element playing (or last played).
	public int GetCurAnim() { return curAnim; }
}

public class SuperSprite : MonoBehaviour
{
	public SuperSpriteAnim[] animations = new SuperSpriteAnim[0];
	SuperSpriteAnim m_curAnim;
	float m_elapsed;
	bool m_animating, m_paused;

	public SpriteRoot CurrentSprite
	{
		get
		{
			if (m_curAnim == null || m_curAnim.curAnim >= m_curAnim.spriteAnims.Length) return null;
			SuperSpriteAnimElement e = m_curAnim.spriteAnims[m_curAnim.curAnim];
			return e != null ? e.sprite : null;
		}
	}

	public SuperSpriteAnim GetAnim(int index) { return animations[index]; }
	public SuperSpriteAnim GetCurAnim() { return m_curAnim; }
	public bool IsAnimating() { return m_animating; }

	// Starts the named animation from its first element; an unknown name is added as a one-element animation.
	public void PlayAnim(string name)
	{
		SuperSpriteAnim anim = Array.Find(animations, a => a != null && a.name == name);
		if (anim == null)
		{
			SuperSpriteAnimElement e = new SuperSpriteAnimElement();
			e.animName = name;
			anim = new SuperSpriteAnim();
			anim.name = name;
			anim.spriteAnims = new SuperSpriteAnimElement[] { e };
			SuperSpriteAnim[] all = new SuperSpriteAnim[animations.Length + 1];
			Array.Copy(animations, all, animations.Length);
			all[animations.Length] = anim;
			animations = all;
		}
		StopAnim();
		m_curAnim = anim;
		m_animating = true;
		StartElement(0);
	}

	public void StopAnim()
	{
		SpriteBase s = CurrentSprite as SpriteBase;
		if (s != null) s.StopAnimation();
		m_animating = false;
		m_paused = false;
	}

	public void PauseAnim()
	{
		if (!m_animating) return;
		m_paused = true;
		SpriteBase s = CurrentSprite as SpriteBase;
		if (s != null) s.m_paused = true;
	}

	public void UnpauseAnim()
	{
		m_paused = false;
		SpriteBase s = CurrentSprite as SpriteBase;
		if (s != null) s.m_paused = false;
	}

	void StartElement(int i)
	{
		m_curAnim.curAnim = i;
		m_elapsed = 0f;
		SuperSpriteAnimElement e = m_curAnim.spriteAnims.Length > i ? m_curAnim.spriteAnims[i] : null;
		if (e != null && e.sprite != null) e.sprite.PlayAnim(e.animName);
	}

	// Each element runs for the sprites' placeholder length, then the next one starts.
	protected void Update()
	{
		if (!m_animating || m_paused) return;
		m_elapsed += Time.deltaTime;
		if (m_elapsed < SpriteBase.ANIM_LENGTH) return;
		if (m_curAnim.curAnim + 1 < m_curAnim.spriteAnims.Length) StartElement(m_curAnim.curAnim + 1);
		else if (m_curAnim.loopCycles == -1) StartElement(0);
		else m_animating = false;
	}
}
