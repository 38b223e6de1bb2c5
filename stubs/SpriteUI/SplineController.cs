// Part of the stand-in for the sprite/UI library: SplineController, a path through the child nodes of SplineRoot.
using System.Collections.Generic;
using UnityEngine;

// Init takes the children of SplineRoot (this object when unset), in order, as the nodes, placed in
// SplineRoot's parent space; GetPositionAtTime(t) runs along them, t from 0 (first node) to 1 (last),
// in straight lines between nodes.
public class SplineController : MonoBehaviour
{
	public GameObject SplineRoot;
	Vector3[] m_nodes = new Vector3[0];

	public void Init()
	{
		Transform root = (SplineRoot != null ? SplineRoot : gameObject).transform;
		List<Vector3> nodes = new List<Vector3>();
		foreach (Transform t in root) nodes.Add(root.localPosition + t.localPosition);
		m_nodes = nodes.ToArray();
	}

	public Vector3 GetPositionAtTime(float t)
	{
		if (m_nodes.Length == 0) return Vector3.zero;
		if (m_nodes.Length == 1) return m_nodes[0];
		float f = Mathf.Clamp01(t) * (m_nodes.Length - 1);
		int i = Mathf.Min((int)f, m_nodes.Length - 2);
		return m_nodes[i] + (m_nodes[i + 1] - m_nodes[i]) * (f - i);
	}
}
