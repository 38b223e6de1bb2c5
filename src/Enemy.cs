/*
 * Base component for an on-screen enemy, wrapping a multi-animation sprite held in m_sprites.
 * Queries about the current animation, its progress and its name all read that sprite and fall
 * back to neutral values (false, 0, -1, empty) when it is absent. Position getters convert the
 * local position into coordinates measured from the screen's lower-left corner. Visibility is the
 * game object's active flag, and pause and resume forward to the sprite's animation.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
	protected SuperSprite		m_sprites;
	protected bool				m_bIsDead = false;
    protected int               m_nId = -1;
	
    public bool IsDead()
    {
        return m_bIsDead;
    }

    public bool IsAnimating()
    {
        if (m_sprites != null){
            return m_sprites.IsAnimating();
        }
        return false;
    }

    public bool Stop()
    {
        if (m_sprites != null)
        {
            m_sprites.StopAnim();
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// Progress of the current frame animation as a fraction. Example: frame 3 of 12 gives 0.25. A
	/// finished animation gives 1. Without an animation, or when the current sprite is not a
	/// PackedSprite, it gives 0.
	/// </summary>
	public float GetAnimationRatio()
	{
        if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			PackedSprite pSprite = m_sprites.CurrentSprite as PackedSprite;
			if (pSprite != null)
			{
                if (pSprite.IsAnimating())
                {
					return (float)(pSprite.GetCurAnim().GetCurPosition())/(float)pSprite.GetCurAnim().GetFrameCount();
				} else {
					return 1f;
				}
			}
		}
		return 0;
    }

    public int GetAnimationIndex()
   { 
       if (m_sprites != null && m_sprites.GetCurAnim() != null)
       {
           SuperSpriteAnim ssa = m_sprites.GetCurAnim();
           if (ssa != null)
           {
               // Returns the index of the active animation inside the multi-animation, not a frame
               // number.
               return ssa.GetCurAnim();
           }
       }
       return -1;
    }

    public string GetAnimationName()
    {
        if (m_sprites != null && m_sprites.GetCurAnim() != null)
        {
            SuperSpriteAnim ssa = m_sprites.GetCurAnim();
            if (ssa != null)
            {
                // The animation name is looked up by that same index in spriteAnims.
                return ssa.spriteAnims[ssa.GetCurAnim()].animName;
            }
        }
        return string.Empty;
    }
	
	/// <summary>
	/// Adds half the screen width so a centred local x becomes an offset from the left edge.
	/// Example: width 800 and local x -400 give 0.
	/// </summary>
	public virtual float GetX()
	{
		return (transform.localPosition.x + SuperCamera.ScreenSize.width * 0.5f);
	}
	
	public virtual float GetY()
	{
		return (transform.localPosition.y + SuperCamera.ScreenSize.height * 0.5f);
	}

	public float GetScale()
	{
		// Only the x scale is read, so uniform scaling is assumed by callers.
		return transform.localScale.x;
	}

    /// <summary>
    /// bRecursive also toggles every child object, while the plain flag only changes this object.
    /// </summary>
    public virtual void Appear(bool bRecursive)
    {
        if (bRecursive)
        {
            gameObject.SetActiveRecursively(true);
        }
        else
        {
            gameObject.active = true;
        }
    }

    public virtual void Disappear(bool bRecursive)
    {
        if (bRecursive)
        {
            gameObject.SetActiveRecursively(false);
        }
        else
        {
            gameObject.active = false;
        }
    }
    public bool IsVisible()
    {
        return gameObject.active;
    }

    public void OnPause()
    {
        if (m_sprites != null)
        {
            m_sprites.PauseAnim();
        }
    }

    public void OnResume()
    {
        if (m_sprites != null)
        {
            m_sprites.UnpauseAnim();
        }
    }

    public int GetID()
    {
        return m_nId;
    }
}
