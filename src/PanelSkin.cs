using UnityEngine;

/// <summary>
/// A panel background of a given size; Skin lays the size onto the sprite of this object.
/// </summary>
public class PanelSkin : MonoBehaviour
{
	public Camera RenderCamera = null;
	public Vector3 m_vSize = Vector3.zero;

	public Vector3 GetSize()
	{
		return m_vSize;
	}

	public void SetSize(Vector3 vSize)
	{
		m_vSize = vSize;
	}

	public void Skin()
	{
		SpriteRoot sprite = GetComponent<SpriteRoot>();
		if (sprite != null)
		{
			sprite.SetSize(m_vSize.x, m_vSize.y);
		}
	}
}
