using UnityEngine;

/// <summary>
/// A defender of the fort: it stands behind a hiding place (in one of its m_nEnemyCount slots),
/// shows itself, warns, shoots and hides again. m_WarningPs is its warning sprite.
/// </summary>
public class CAP_Enemy : Enemy
{
	public const float SLOT_SIZE_X = 80f;

	public PackedSprite m_WarningPs;

	private int m_nPlace = -1;
	private int m_nSlot = 0;

	public void Init(int nId)
	{
		m_nId = nId;
		m_sprites = GetComponent<SuperSprite>();
		ShowWarning(false);
		Disappear(false);
	}

	/// <summary>
	/// Stands behind the hiding place, shifted by m_v3Offset and by the slot taken.
	/// </summary>
	public void SetPlace(int nPlace, CAP_HidingPlace place, int nSlot)
	{
		m_nPlace = nPlace;
		m_nSlot = nSlot;
		Vector3 v3Pos = place.m_v3Offset;
		v3Pos.x += place.GetX() + nSlot * SLOT_SIZE_X - Tools.GetSuperCameraScreenWidth() * 0.5f;
		v3Pos.y += place.GetY() - Tools.GetSuperCameraScreenHeight() * 0.5f;
		v3Pos.z = 201f + place.GetY();
		transform.localPosition = v3Pos;
	}

	public int GetPlace()
	{
		return m_nPlace;
	}

	public int GetSlot()
	{
		return m_nSlot;
	}

	public bool Play(string sAnim)
	{
		if (m_sprites == null || m_bIsDead)
			return false;
		m_sprites.StopAnim();
		m_sprites.PlayAnim(sAnim);
		return true;
	}

	public bool Hit()
	{
		if (!Play("Hit"))
			return false;
		m_bIsDead = true;
		return true;
	}

	public void ShowWarning(bool bShow)
	{
		if (m_WarningPs != null)
			m_WarningPs.gameObject.active = bShow;
	}

	public bool Contains(Vector2 v2Pos)
	{
		return IsVisible() && !m_bIsDead && new Rect(GetX() - 40f, GetY() - 60f, 80f, 120f).Contains(v2Pos);
	}
}
