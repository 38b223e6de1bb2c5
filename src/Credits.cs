/*
 * Loads a text asset from Resources, turns lines marked with # or % into colored runs, sets the
 * result on a SpriteText and, once StartScrolling is called, moves that text upward at a fixed
 * speed. Start parses the file and then stops scrolling, so nothing moves until a caller starts
 * it. Update derives the position from the time since the start; when the text has travelled its
 * measured height plus one screen, Update stops scrolling and invokes the delegate set through
 * SetEndDelegate. START_Y and SIZE_Y are static, so each parse overwrites them for every instance.
 */
using UnityEngine;

public delegate void DelegateOnCreditFinished();

public class CreditsScript : MonoBehaviour 
{
	public SpriteText creditsText;
	private static float START_Y = -400.0f;
	private static float SIZE_Y = 10000.0f;
	private static float PIXEL_BY_SECOND = 60.0f;
	private bool m_bIsScrolling = false;
	private float m_fTimer;
	private float m_y;
	private DelegateOnCreditFinished m_EndCbk;

	// Use this for initialization
	void Start () 
	{
		ParseFile("Credits_UK");
		StopScrolling();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_bIsScrolling)
		{
			// Position comes from elapsed time, not per-frame deltas: after 10 s the text sits 600
			// units above START_Y.
			float fElapsed = Time.time - m_fTimer;
			float fScrolled = fElapsed * PIXEL_BY_SECOND;
			
			float y = START_Y + fScrolled;

			if (y != m_y)
			{
				Vector3 pos;
				m_y = y;
				pos = creditsText.gameObject.transform.position;
				pos.y = m_y;
				creditsText.gameObject.transform.position = pos;

				// With the default SIZE_Y of 10000 the end is reached after about 167 s at 60
				// units per second.
				if (m_y >= START_Y + SIZE_Y)
				{
					StopScrolling();

					if (m_EndCbk != null)
					{
						m_EndCbk();
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		// Drops the end callback so a destroyed credits object keeps no reference to it.
		m_EndCbk = null;
	}

	// Custom Method
	void ParseFile(string sName)
	{
		string sPath = "Texts/" + sName;
		string strText = null;

		TextAsset textAsset = Resources.Load(sPath) as TextAsset;

		if (textAsset != null)
		{
			strText = textAsset.ToString();
		}

		if (strText != null && strText != string.Empty)
		{
			// Remove Byte Order Mask
			if (strText[0].GetHashCode() == 65279)
			{
				// Removing byte order mask
				strText = strText.Substring(1);
			}
			
			string[] strLines = strText.Split('\n');
			string strConvertedText = string.Empty;
			
			// Skips the first and the last line of the file; an empty line in between stays empty.
			for (int i = 1; i < strLines.Length - 1; i++)
			{
				if (strLines[i].StartsWith("#"))
				{
					// Each Color is concatenated in its string form before the line and white
					// after it, so a line starting with # becomes a tinted run with the marker
					// stripped and white restored after it; % works the same with another color.
					strConvertedText += new Color(1.0f, 0.4f, 0.1f) + strLines[i].Substring(1) + Color.white + '\n';
				}
				else if (strLines[i].StartsWith("%"))
				{
					strConvertedText += new Color(0.0f, 1.0f, 1.0f) + strLines[i].Substring(1) + Color.white + '\n';
				}
				else
				{
					strConvertedText += strLines[i] + '\n';
				}
			}
			
			LangManager.GetInstance().SetText(creditsText, strConvertedText);
			// Places the text just below the bottom of a screen centered on zero: a 768-high
			// screen gives -384 - 16 = -400.
			START_Y = -(SuperCamera.ScreenSize.height * 0.5f) - 16.0f;
			// Total travel is the text's rendered height plus one screen height, so scrolling
			// lasts until the text has moved that whole distance.
			SIZE_Y = (creditsText.GetDisplayLineCount() * creditsText.characterSize * creditsText.lineSpacing * creditsText.transform.localScale.y) + SuperCamera.ScreenSize.height;

			textAsset = null;
		}
		else
		{
			Debug.LogError(sPath + " is missing !");
		}
	}

	public void StartScrolling()
	{
		m_bIsScrolling = true;
		m_fTimer = Time.time;
		ResetY();
	}

	void ResetY()
	{
		m_y = START_Y;
	}

	public void StopScrolling()
	{
		m_bIsScrolling = false;
		ResetY();
	}

	public void SetEndDelegate(DelegateOnCreditFinished Cbk)
	{
		m_EndCbk = Cbk;
	}
}
