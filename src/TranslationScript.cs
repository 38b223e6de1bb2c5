using UnityEngine;

/// <summary>
/// Shows the text of m_sTextID in the SpriteText of this object or of its children.
/// </summary>
public class TranslationScript : MonoBehaviour
{
	public string m_sTextID = string.Empty;

	public string TextID
	{
		get { return m_sTextID; }
		set
		{
			m_sTextID = value;
			Translate();
		}
	}

	void Start()
	{
		Translate();
	}

	void Translate()
	{
		SpriteText st = GetComponentInChildren<SpriteText>();
		if (st != null && !string.IsNullOrEmpty(m_sTextID))
		{
			LangManager lang = LangManager.GetInstance();
			lang.SetText(st, lang.GetString(m_sTextID));
		}
	}
}
