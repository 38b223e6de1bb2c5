/*
 * Decides whether a position lies on a river by reading a mask texture placed at m_TextureRect,
 * where black pixels count as river.
 */
using UnityEngine;

public class River : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Destroy() {
		m_TextureMask = null;
	}

	public Texture2D m_TextureMask;
	public Rect m_TextureRect;

	public bool IsInRiver(Vector2 vPos)
	{
		// Clamps y to strictly inside plus or minus height/2: with height 100, y 70 becomes 49 and
		// y -70 becomes -49.
		if(vPos.y >= m_TextureRect.height/2) {
			vPos.y = m_TextureRect.height/2 - 1;
		}
		if(vPos.y <= -m_TextureRect.height/2) {
			vPos.y = -m_TextureRect.height/2 + 1;
		}

		if(m_TextureRect.Contains(vPos)) {
            int x = (int)(vPos.x-m_TextureRect.x);
			int y = (int)(vPos.y-m_TextureRect.y);
			if(m_TextureMask != null) {
				return m_TextureMask.GetPixel(x,y) == Color.black;
			}          
		}
		return false;
	}
	
}
