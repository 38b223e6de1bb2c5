using UnityEngine;

/// <summary>
/// The Success scene: one SuccesItem per achievement of the save, unlocked or not, in a list;
/// back returns to the title.
/// </summary>
public class SuccesPopup : MNU_Common
{
	public enum SOUNDS {
		S_BACK = 0
	};

	public UIScrollList m_SuccesList;
	public GameObject m_SuccesItemPrefab;

	private void Start(){
		AchievementItem[] itemArray = GameSingleton.Instance.saveData.m_AchievementInfo.m_ItemArray;

		for (int i = 0; i < itemArray.Length; i++)
		{
			UIListItem listItem = (UIListItem)m_SuccesList.CreateItem(m_SuccesItemPrefab);
			// Achievement ids start at 1: GameCenterAchievement 0 is achievement 1.
			listItem.GetComponent<SuccesItem>().SetInfo(i + 1, itemArray[i].bUnlocked, itemArray[i].sDate);
		}

		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	private void OnBackButton(){
		PlaySfx( (int)SOUNDS.S_BACK );
		GameSingleton.Instance.LoadScene("Title");
	}
}
