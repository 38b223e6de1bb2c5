using UnityEngine;

/// <summary>
/// A bullet or a cannonball on its way. Its position comes from the time since it left, so the two
/// ShotContainer updates of a frame move it once; UpdateStartTime takes a pause out of it. A bullet
/// hits the first enemy unit on its way (Army.Resolve sets m_bHit) or ends at its range; a
/// cannonball lands at its end (m_bImpact) and hurts all around.
/// </summary>
public class BattleShot
{
	public const float BULLET_SPEED = 400f;
	public const float CANNONBALL_SPEED = 350f;
	public const float CANNONBALL_RADIUS = 24f;

	public bool m_bIsEnded = false;
	public bool m_bIsCannonBall;
	public bool m_bImpact = false;
	public bool m_bHit = false;
	public int m_nDamage;
	public BATTLE_SIDE m_Bs;

	private PackedSprite m_Sprite;
	private Vector2 m_vStart;
	private Vector2 m_vEnd;
	private float m_fStartTime;
	private float m_fDuration;

	public BattleShot(Vector2 vStart, Vector2 vEnd, BATTLE_SIDE Bs, bool bIsCannonBall, int nDamage)
	{
		BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
		m_vStart = vStart;
		m_vEnd = vEnd;
		m_Bs = Bs;
		m_bIsCannonBall = bIsCannonBall;
		m_nDamage = nDamage;
		m_fStartTime = Time.time;
		m_fDuration = (vEnd - vStart).magnitude / (bIsCannonBall ? CANNONBALL_SPEED : BULLET_SPEED);
		m_Sprite = GameSingleton.Instance.InstantiatePackedSprite(bIsCannonBall ? pBah.BattleCannonBall : pBah.BattleBullet);
		m_Sprite.transform.localPosition = new Vector3(vStart.x, vStart.y, 100f);
	}

	public Vector2 GetPos()
	{
		float t = m_fDuration > 0 ? (Time.time - m_fStartTime) / m_fDuration : 1f;
		return Vector2.Lerp(m_vStart, m_vEnd, t);
	}

	public void Update()
	{
		if (m_bIsEnded)
			return;

		Vector2 vPos = GetPos();
		m_Sprite.transform.localPosition = new Vector3(vPos.x, vPos.y, 100f);
		if (vPos == m_vEnd)
		{
			m_bIsEnded = true;
			m_bImpact = m_bIsCannonBall;
		}
	}

	public void UpdateStartTime(float fPauseTime)
	{
		m_fStartTime += Time.time - fPauseTime;
	}

	public void SetParent(GameObject obj)
	{
		Vector3 vPosSave = m_Sprite.transform.localPosition;
		Vector3 vScaleSave = m_Sprite.transform.localScale;
		m_Sprite.transform.parent = obj.transform;
		m_Sprite.transform.localScale = vScaleSave;
		m_Sprite.transform.localPosition = vPosSave;
	}

	public void Destroy()
	{
		if (m_Sprite != null)
			GameSingleton.Instance.DestroyNetworkObject(m_Sprite.gameObject);
		m_Sprite = null;
	}
}
