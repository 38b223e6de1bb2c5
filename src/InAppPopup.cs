using UnityEngine;

/// <summary>
/// The upgrade popup of the freemium version; its cancel button is shown only when cancel is
/// allowed.
/// </summary>
public class InAppPopup : MonoBehaviour
{
	public UIButton m_CancelBtn = null;

	void Start()
	{
		if (m_CancelBtn != null)
		{
			m_CancelBtn.SetValueChangedDelegate(OnCancel);
		}
	}

	public void Open(bool bCancelAccept)
	{
		gameObject.SetActiveRecursively(true);

		if (m_CancelBtn != null)
		{
			m_CancelBtn.gameObject.SetActiveRecursively(bCancelAccept);
		}
	}

	void OnCancel(IUIObject obj)
	{
		gameObject.SetActiveRecursively(false);
	}
}
