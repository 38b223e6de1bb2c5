// Part of the stand-in for the sprite/UI library: Rect3D, a rectangle in 3D space given by three corners.
using UnityEngine;

public struct Rect3D
{
	Vector3 m_tl, m_tr, m_bl;

	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl) { m_tl = tl; m_tr = tr; m_bl = bl; }

	public Vector3 topLeft { get { return m_tl; } }
	public Vector3 topRight { get { return m_tr; } }
	public Vector3 bottomLeft { get { return m_bl; } }
	public Vector3 bottomRight { get { return m_tr + (m_bl - m_tl); } }
	public float width { get { return (m_tr - m_tl).magnitude; } }
	public float height { get { return (m_bl - m_tl).magnitude; } }
}
