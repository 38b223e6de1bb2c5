/*
 * Scrolls a sprite's texture window at a constant rate per second. Start records the sprite's
 * lower-left pixel as the origin. Each Update adds the frame time and computes origin plus rate
 * times elapsed time for each nonzero axis. With a clip index set and animations present, the
 * result goes into that clip's start and the first animation is rebuilt. Otherwise the sprite's
 * lower-left pixel is moved directly.
 */
using UnityEngine;

public class AnimateBkg : MonoBehaviour
{
	public Sprite m_sprite;
	public Vector2 m_v2OffsetBySecond = Vector2.zero;
	/// <summary>
	/// A negative value, or a sprite with no animations, selects direct pixel scrolling instead of
	/// clip editing.
	/// </summary>
	public int m_nNumClipToAnim = -1;
	
	private float m_fInitialOffsetX = 0;
	private float m_fInitialOffsetY = 0;

	private float m_fAccumulatedTime = 0;
	
	void Start(){
		ResetAccumulatedTime();
	}
	
	void Update(){
		if (m_sprite != null && m_v2OffsetBySecond != Vector2.zero)
		{
            // Time only accumulates while a sprite and a nonzero rate are set.
            m_fAccumulatedTime += Time.deltaTime;
			if (m_nNumClipToAnim >= 0 && m_sprite.animations.Length > 0)
			{
				if (m_nNumClipToAnim < m_sprite.animations[0].clips.Length)
				{
					UVAnimation_Auto uvAnim = m_sprite.animations[0].clips[m_nNumClipToAnim];
					if (uvAnim != null)
					{
						float x = m_sprite.lowerLeftPixel.x;
						float y = m_sprite.lowerLeftPixel.y;
						if (m_v2OffsetBySecond.x != 0)
						{
							x = m_fInitialOffsetX + m_v2OffsetBySecond.x*m_fAccumulatedTime;
						}
						if (m_v2OffsetBySecond.y != 0)
						{
							y = m_fInitialOffsetY + m_v2OffsetBySecond.y*m_fAccumulatedTime;
						}
						uvAnim.start.x = x;
						uvAnim.start.y = y;
						m_sprite.animations[0].BuildUVAnim(m_sprite);
					}
				}
			} else {
				float x = m_sprite.lowerLeftPixel.x;
				float y = m_sprite.lowerLeftPixel.y;
				if (m_v2OffsetBySecond.x != 0)
				{
					x = m_fInitialOffsetX + m_v2OffsetBySecond.x*m_fAccumulatedTime;
				}
				if (m_v2OffsetBySecond.y != 0)
				{
					y = m_fInitialOffsetY + m_v2OffsetBySecond.y*m_fAccumulatedTime;
				}
				// Example: origin x 10, rate 3.5, after 2 s gives 17.0, which floors to pixel 17.
				m_sprite.SetLowerLeftPixel(Mathf.FloorToInt(x), Mathf.FloorToInt(y));
			}
		}
	}
	
	/// <summary>
	/// Restarts scrolling from wherever the sprite currently sits.
	/// </summary>
	public void ResetAccumulatedTime(){
		if (m_sprite != null)
		{
			m_fInitialOffsetX = m_sprite.lowerLeftPixel.x; 
			m_fInitialOffsetY = m_sprite.lowerLeftPixel.y;
		}
		m_fAccumulatedTime = 0;
	}
}
