/*
 * Plays a named animation on this object's PackedSprite when the left mouse button goes down
 * inside its box collider, then calls an optional callback. Start fetches the collider and the
 * sprite from the same object, and Update does nothing while the gag is inactive or when either is
 * missing.
 */
using UnityEngine;

public class HiddenGagScript : MonoBehaviour 
{
	public delegate void TriggerHiddenGag();
	
	private BoxCollider m_box;
	private PackedSprite m_sprites;
	private TriggerHiddenGag m_triggerCbk = null;
	private bool m_bIsActive = true;
	private string m_sAnimName = "Gag";

	// Use this for initialization
	void Start () 
	{
		m_box = GetComponent<BoxCollider>();
		m_sprites = GetComponent<PackedSprite>();
	}

	public void SetTriggerHiddenGag(TriggerHiddenGag cbk)
	{
		m_triggerCbk = cbk;
	}

	public bool Active
	{
		get { return m_bIsActive; }
		set { m_bIsActive = value; }
	}

	public string AnimName
	{
		get { return m_sAnimName; }
		set { m_sAnimName = value; }
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_bIsActive && m_sprites != null && m_box != null)
		{
			// Builds the hit rectangle by offsetting local position and box center by half the
			// screen: with a 1024x768 screen, local position (100, 50) and a 64x64 box, it spans x
			// 576 to 640 and y 402 to 466.
			float mx = SuperCamera.ScreenSize.width * 0.5f + transform.localPosition.x + m_box.center.x;
			float my = SuperCamera.ScreenSize.height * 0.5f + transform.localPosition.y + m_box.center.y;
			Rect rect = new Rect(mx - m_box.size.x * 0.5f, my - m_box.size.y * 0.5f, m_box.size.x, m_box.size.y);
			
			// Clicks are ignored while any animation is still playing, so the callback fires at
			// most once per playback.
			if (Input.GetMouseButtonDown(0) && rect.Contains(Tools.GetMousePosition()) && !m_sprites.IsAnimating())
			{
				m_sprites.PlayAnim(m_sAnimName);
				if (m_triggerCbk != null)
				{
					m_triggerCbk();
				}
			}
		}
	}
}
