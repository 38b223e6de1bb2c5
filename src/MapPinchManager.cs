using UnityEngine;

/// <summary>
/// Each side's view of the map (zoom and offset). The map glides to a side's view when its turn
/// starts, and back to the whole map for no one (-1).
/// </summary>
public class MapPinchManager
{
	public const float ZOOM_MIN = 1.0f;
	public const float ZOOM_MAX = 3.0f;
	public const float ANIM_TIME = 0.5f;

	private GameObject m_Map;
	private Vector3 m_vOrigin;
	private float[] m_fZoomArray;
	private Vector2[] m_vMoveArray;
	private int m_nSide = -1;
	private float m_fAnimStartTime = -1;
	private float m_fZoomFrom = 1;
	private Vector2 m_vMoveFrom = Vector2.zero;

	public MapPinchManager(GameObject map, int nSideCount)
	{
		m_Map = map;
		m_vOrigin = map.transform.localPosition;
		m_fZoomArray = new float[nSideCount];
		m_vMoveArray = new Vector2[nSideCount];
		for (int i = 0; i < nSideCount; i++)
		{
			m_fZoomArray[i] = 1;
		}
	}

	public void SetPinchInfo(int nSide)
	{
		m_fZoomFrom = m_Map.transform.localScale.x;
		m_vMoveFrom = (Vector2)(m_Map.transform.localPosition - m_vOrigin);
		m_nSide = nSide;
		m_fAnimStartTime = Time.time;
	}

	public bool IsPinchAnimationRunning()
	{
		return m_fAnimStartTime != -1;
	}

	public void UpdatePinchAnimation()
	{
		float fRatio = Mathf.Min(1, (Time.time - m_fAnimStartTime) / ANIM_TIME);
		Apply(m_fZoomFrom + fRatio * (GetZoom() - m_fZoomFrom), m_vMoveFrom + fRatio * (GetMove() - m_vMoveFrom));
		if (fRatio == 1)
		{
			m_fAnimStartTime = -1;
		}
	}

	/// <summary>
	/// Zooms the side's view by fZoom (a factor) and moves it by vMove, keeping the screen on the
	/// map; the side's view is shown at once.
	/// </summary>
	public void UpdatePinchWithAddValue(Vector2 vMove, float fZoom, int nSide)
	{
		float fNewZoom = Mathf.Clamp(m_fZoomArray[nSide] * fZoom, ZOOM_MIN, ZOOM_MAX);
		Vector2 vNewMove = m_vMoveArray[nSide] * (fNewZoom / m_fZoomArray[nSide]) + vMove;
		float fMaxX = (fNewZoom - 1) * SuperCamera.ScreenSize.width / 2;
		float fMaxY = (fNewZoom - 1) * SuperCamera.ScreenSize.height / 2;
		vNewMove.x = Mathf.Clamp(vNewMove.x, -fMaxX, fMaxX);
		vNewMove.y = Mathf.Clamp(vNewMove.y, -fMaxY, fMaxY);
		m_fZoomArray[nSide] = fNewZoom;
		m_vMoveArray[nSide] = vNewMove;
		m_nSide = nSide;
		m_fAnimStartTime = -1;
		Apply(fNewZoom, vNewMove);
	}

	public void GetPinchValue(ref Vector3 vScale, ref Vector3 vPosition)
	{
		vScale = m_Map.transform.localScale;
		vPosition = m_Map.transform.localPosition;
	}

	/// <summary>
	/// An input position (from the view's centre) in the map's own coordinates.
	/// </summary>
	public Vector2 GetMapInputPos(Vector2 vInput)
	{
		Vector3 vPos = m_Map.transform.localPosition;
		float fZoom = m_Map.transform.localScale.x;
		return new Vector2((vInput.x - vPos.x) / fZoom, (vInput.y - vPos.y) / fZoom);
	}

	private float GetZoom()
	{
		return m_nSide == -1 ? 1 : m_fZoomArray[m_nSide];
	}

	private Vector2 GetMove()
	{
		return m_nSide == -1 ? Vector2.zero : m_vMoveArray[m_nSide];
	}

	private void Apply(float fZoom, Vector2 vMove)
	{
		m_Map.transform.localScale = new Vector3(fZoom, fZoom, 1);
		m_Map.transform.localPosition = m_vOrigin + (Vector3)vMove;
	}
}
