using UnityEngine;

/// <summary>
/// One side's head-up display: the units left in each regiment and the selected one. Arrays are
/// indexed by UNIT_TYPE.
/// </summary>
public class HudInfos : MonoBehaviour
{
	public SpriteText[] m_RegCountTextArray = new SpriteText[3];
	public PackedSprite[] m_RegSelectPsArray = new PackedSprite[3];

	public void SetRegimentCount(UNIT_TYPE uType, int nCount)
	{
		if (m_RegCountTextArray[(int)uType] != null)
			m_RegCountTextArray[(int)uType].Text = nCount.ToString();
	}

	public void SetSelected(UNIT_TYPE uType)
	{
		for (int i = 0; i < m_RegSelectPsArray.Length; ++i)
		{
			if (m_RegSelectPsArray[i] != null)
				m_RegSelectPsArray[i].gameObject.SetActiveRecursively(i == (int)uType);
		}
	}
}
