/*
 * Shows one achievement row: SetInfo picks the icon animation and points the title and description
 * translation ids at the two-digit achievement number.
 */
using UnityEngine;

public class SuccesItem : MonoBehaviour
{
	public PackedSprite m_Ps;
	public SpriteText m_StTitle;
	public SpriteText m_StDesc;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}
	
	public void SetInfo(int nId, bool bSuccess, string sDate)
	{
		if (m_Ps != null)
		{
			// An unlocked item nId plays animation nId - 1; every locked item plays 29.
			m_Ps.PlayAnim(bSuccess ? nId - 1 : 29);
		}
		string sNumber = string.Format("{0:00}", nId);
		if (m_StTitle != null)
		{
			TranslationScript ts = m_StTitle.GetComponent<TranslationScript>();
			if (ts != null)
			{
				ts.m_sTextID = "str_success_nas_title_" + sNumber;
			}
			m_StTitle.SetCamera(Camera.mainCamera);
		}
		if (m_StDesc != null)
		{
			TranslationScript ts = m_StDesc.GetComponent<TranslationScript>();
			// The description id depends on the unlock state, e.g. str_success_nas_after_07.
			ts.m_sTextID = (bSuccess ? "str_success_nas_after_" : "str_success_nas_before_") + sNumber;
			m_StDesc.SetCamera(Camera.mainCamera);
		}
	}
}
