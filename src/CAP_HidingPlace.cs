/*
 * Wraps a PackedSprite whose offset is measured from the screen centre. GetX and GetY add half the
 * screen size to turn it into screen coordinates, and Init sets depth to 200 plus that Y.
 */
using UnityEngine;

public class CAP_HidingPlace : MonoBehaviour
{
	PackedSprite		m_sprite;

	public int			m_nEnemyCount;

	public Vector3		m_v3Offset = Vector3.zero;

	void	OnDestroy()
	{
		m_sprite = null;
	}

	public void	Init(float fPosX, float fPosY)
	{
		m_sprite = GetComponent<PackedSprite>();
		if (m_sprite != null)
			m_sprite.offset.z = 200f + GetY();
	}

	public float	GetX()
	{
		if (m_sprite != null)
			return m_sprite.offset.x + SuperCamera.ScreenSize.width * 0.5f;
		
		return 0f;
	}

	public float	GetY()
	{
		if (m_sprite != null)
			return m_sprite.offset.y + SuperCamera.ScreenSize.height * 0.5f;
		
		return 0f;
	}
}
