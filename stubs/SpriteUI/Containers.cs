// Part of the stand-in for the sprite/UI library: UIPanel and UIScrollList.
using System;
using UnityEngine;

// A panel slides in and out of view: Dismiss parks it off the screen, BringIn puts it back; its
// controls keep their own states.
public class UIPanel : MonoBehaviour
{
	public const float OFF_SCREEN = 100000f;
	bool m_bDismissed;

	public void BringIn()
	{
		gameObject.active = true;
		if (m_bDismissed) transform.localPosition = transform.localPosition - new Vector3(OFF_SCREEN, 0f, 0f);
		m_bDismissed = false;
	}

	public void Dismiss()
	{
		if (!m_bDismissed) transform.localPosition = transform.localPosition + new Vector3(OFF_SCREEN, 0f, 0f);
		m_bDismissed = true;
	}
}

// Items are stacked downward under the list; viewableArea is the visible size (x: width, y: height).
public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea = Vector2.zero;
	public float itemSpacing = 0f;
	public float scrollWheelFactor = 100f;
	UIListItem[] m_items = new UIListItem[0];	// replaced, never changed in place
	float m_scrollPos;

	public float ScrollPosition { get { return m_scrollPos; } set { m_scrollPos = Mathf.Clamp01(value); } }

	// Height of the content that does not fit in the viewable area.
	public float UnviewableArea
	{
		get
		{
			float h = 0f;
			foreach (UIListItem item in m_items) if (item != null) h += item.height + itemSpacing;
			return Mathf.Max(0f, h - viewableArea.y);
		}
	}

	public void ScrollWheel(float amt)
	{
		float area = UnviewableArea;
		if (area > 0f) ScrollPosition = m_scrollPos - amt * scrollWheelFactor / area;
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		float y = 0f;
		foreach (UIListItem it in m_items) if (it != null) y += it.height + itemSpacing;
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0f, -y, 0f);
		UIListItem item = go.GetComponent<UIListItem>();
		if (item == null)
		{
			Debug.LogError("UIScrollList.CreateItem: " + prefab.name + " has no UIListItem");
			return null;
		}
		if (viewableArea != Vector2.zero)
		{
			Vector3 c = transform.position, hx = new Vector3(viewableArea.x / 2f, 0f, 0f), hy = new Vector3(0f, viewableArea.y / 2f, 0f);
			item.ClippingRect = new Rect3D(c - hx + hy, c + hx + hy, c - hx - hy);
		}
		UIListItem[] items = new UIListItem[m_items.Length + 1];
		Array.Copy(m_items, items, m_items.Length);
		items[m_items.Length] = item;
		m_items = items;
		return item;
	}

	public void ClearList(bool destroy)
	{
		foreach (UIListItem item in m_items)
		{
			if (item == null) continue;
			if (destroy) UnityEngine.Object.Destroy(item.gameObject);
			else item.transform.parent = null;
		}
		m_items = new UIListItem[0];
		m_scrollPos = 0f;
	}
}
