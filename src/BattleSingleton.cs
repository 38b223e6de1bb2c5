using UnityEngine;

/// <summary>
/// The battle scene's shared state: the asset holder (the Resources prefab "BattleAssetHolder"),
/// the pause and the time it began, and the move mode of the units. Created on first access, like
/// ShotContainer, and gone with the scene.
/// </summary>
public class BattleSingleton : MonoBehaviour
{
	public bool m_bPause = false;
	public float m_fTimer = 0f;
	// Units walk one by one to their targets, through the bridges, rather than the regiment root
	// moving by direction masks.
	public bool m_bMoveWithoutRoot = true;

	private BattleAssetHolder m_AssetHolder = null;
	private TransitionPopup m_TransitionPopup = null;

	private BattleSingleton()
	{
	}

	private static BattleSingleton _instance = null;
	public static BattleSingleton Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject();
				_instance = obj.AddComponent<BattleSingleton>();
				obj.name = "BattleSingleton";
			}
			return _instance;
		}
	}

	public BattleAssetHolder AssetHolder
	{
		get
		{
			if (m_AssetHolder == null)
				m_AssetHolder = (BattleAssetHolder)Instantiate(Resources.Load("BattleAssetHolder", typeof(BattleAssetHolder)));
			return m_AssetHolder;
		}
	}

	void OnDestroy()
	{
		if (m_AssetHolder != null)
			Destroy(m_AssetHolder.gameObject);
		m_AssetHolder = null;
	}

	/// <summary>
	/// m_fTimer keeps the time the pause began: ShotContainer moves its shots' start by the time
	/// spent paused on the first frame after it.
	/// </summary>
	public void SetPause(bool bPause)
	{
		if (bPause && !m_bPause)
			m_fTimer = Time.time;
		m_bPause = bPause;
	}

	public bool IsMoveWithoutRoot()
	{
		return m_bMoveWithoutRoot;
	}

	// The battle's transition popup, made from AssetHolder.TransitionPopupPrefab by whoever shows
	// one, is visible while it is enabled.
	public bool IsTransitionVisible()
	{
		return m_TransitionPopup != null && m_TransitionPopup.IsEnable();
	}
}
