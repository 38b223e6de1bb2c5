using UnityEngine;

/// <summary>
/// A bridge over the battle river, on its sprite (BattleAssetHolder.BridgePrefabArray). Its rect
/// spans the water and a gate on each bank; cannonballs wear its life down and then it is gone.
/// </summary>
public class Bridge : MonoBehaviour
{
	public int m_nLife = 2;

	private PackedSprite m_Sprite;

	void Awake()
	{
		m_Sprite = GetComponent<PackedSprite>();
	}

	// In the camera's space, as the units' rects.
	public Rect GetRect()
	{
		Vector3 vPos = transform.localPosition;
		return new Rect(vPos.x - m_Sprite.width / 2, vPos.y - m_Sprite.height / 2, m_Sprite.width, m_Sprite.height);
	}

	public float GetDelta()
	{
		return m_Sprite.height / 2;
	}

	public bool IsDestroyed()
	{
		return m_nLife <= 0;
	}

	// Frame 0 standing, 1 damaged, 2 destroyed. True when this hit destroyed it.
	public bool Hit()
	{
		if (IsDestroyed())
			return false;
		--m_nLife;
		m_Sprite.PlayAnim(IsDestroyed() ? 2 : 1);
		return IsDestroyed();
	}
}
