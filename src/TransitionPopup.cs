/*
 * Slides a text panel in from one side, holds it centered, then slides it out the other side, with
 * timing measured from StartAnim. Its own Update is empty, so the motion advances only when
 * another object calls UpdateInTime. UpdateInTime clears the enabled flag once all three phases
 * have passed, and IsEnable lets the caller detect that end. SetText resizes the collider and the
 * panel skin to the height of the text.
 */
using UnityEngine;

public class TransitionPopup : MonoBehaviour 
{
	public const float TRANSITION_TIME = 3.0f;
	public float[] TRANSITION_TIME_ARRAY = { 0.5f, 2.0f, 0.5f };
	public SpriteText m_InfoText;
	public BoxCollider m_BoxCollider;
	public PanelSkin m_PanelSkin;

	private bool m_bEnable = true;
	private float m_fStartTime;
	private float m_fStartX;
	private float m_fEndX;
	
	// Use this for initialization
	void Start () 
	{
		// Start and end lie on opposite sides, each pushed further out by two thirds of the
		// collider width.
		m_fStartX = Tools.ConvertWidthToIPhoneResolution(2000.0f);
		m_fEndX = -m_fStartX;

		if (m_BoxCollider != null)
		{
			float f = m_BoxCollider.size.x / 1.5f;
			m_fStartX += f;
			m_fEndX -= f;
		}

		GameObject camera = GameObject.Find("Main Camera");

		if (camera != null && m_PanelSkin != null)
		{
			// The panel skin renders with the camera found under the name Main Camera, when one
			// exists.
			m_PanelSkin.RenderCamera = camera.GetComponent<Camera>();
		}

		// Set the Start Position
		Vector3 v = gameObject.transform.localPosition;
		v.x = m_fStartX;
		v.z = 100;
		gameObject.transform.localPosition = v;
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	// Custom Method
	public void UpdateInTime()
	{
		if (m_bEnable)
		{
			int i = 0;
			float timer = Time.time - m_fStartTime;

			// Walks the phase durations to find the current phase and the time inside it: at 2.75
			// s, 0.5 and 2.0 are subtracted, leaving 0.25 s in phase 2, a ratio of 0.5, so x is
			// half of m_fEndX.
			while (i < TRANSITION_TIME_ARRAY.Length && timer > TRANSITION_TIME_ARRAY[i])
			{
				timer -= TRANSITION_TIME_ARRAY[i];
				++i;
			}

			if (i < TRANSITION_TIME_ARRAY.Length)
			{
				float fPhaseRatio = timer / TRANSITION_TIME_ARRAY[i];

				Vector3 v = gameObject.transform.localPosition;
				
				switch (i)
				{
				case 0:
					// Phase 0 moves linearly from m_fStartX to 0, and phase 1 holds the panel at
					// 0.
					v.x = (1.0f - fPhaseRatio) * m_fStartX;
					break;
				case 1:
					v.x = 0f;
					break;
				case 2:
					v.x = fPhaseRatio * m_fEndX;
					break;
				}

				gameObject.transform.localPosition = v;
			}
			else
			{
				// After 0.5 + 2.0 + 0.5 = 3 s the loop runs past the array and the transition
				// ends.
				m_bEnable = false;
			}
		}
	}

	public bool IsEnable()
	{
		return m_bEnable;
	}

	public void SetEnable(bool bEnable)
	{
		m_bEnable = bEnable;
	}

	public void SetEncodedText(string sTxt)
	{
		SetText(Tools.DecodeText(sTxt));
	}

	public void SetText(string sTxt)
	{
		if (m_InfoText != null)
		{
			LangManager.GetInstance().SetText(m_InfoText, sTxt);

			if (m_BoxCollider != null)
			{
				// Height is line count times character size times vertical scale, e.g. 3 lines of
				// size 20 at scale 1 give 60.
				int nHeight = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
				
				m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, nHeight, m_BoxCollider.size.z);

				if (m_PanelSkin != null)
				{
					Vector3 v = m_PanelSkin.GetSize();
					v.y = nHeight;
					m_PanelSkin.SetSize(v);
					m_PanelSkin.Skin();
				}
			}
		}
	}

	public void ShowHide(bool bShow)
	{
		gameObject.transform.localPosition = new Vector3(100000.0f, 0f, gameObject.transform.localPosition.z);
	}

	public void StartAnim()
	{
		m_fStartTime = Time.time;

		Vector3 v = gameObject.transform.localPosition;
		v.x = m_fStartX;
		gameObject.transform.localPosition = v;

		m_bEnable = true;
		ShowHide(true);
	}
}
