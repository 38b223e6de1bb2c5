/*
 * Key frames are added one per AddKeyFrame call, each call growing the array by one slot. PlayAnim
 * starts key 0, and UpdateAnim must then be called every frame: it interpolates the current key
 * and chains to the next key. The sprite driven is m_Ps when it is set, and m_Ss otherwise.
 */
using UnityEngine;

public struct AnimKey
{
	public bool bVisible;
	public float fStartScale;
	public float fEndScale;
	public float fDuration;
	public MapAudio mapAudio;
	public int nAnimId;
	public Vector3 vStart;
	public Vector3 vEnd;
}

/// <summary>
/// Moves a sprite through its key frames: each key shows or hides it, plays its animation and map
/// sound, then moves and scales it from start to end over its duration.
/// </summary>
public class AnimatedSprite
{
	public PackedSprite m_Ps;
	public SuperSprite m_Ss;
	public AnimKey[] m_KeyArray;

	/// <summary>
	/// -1 means no key is playing, and UpdateAnim then returns at once.
	/// </summary>
	private int m_nKey = -1;
	private float m_fKeyStartTime;
	private bool m_bLoop;

	public void AddKeyFrame(AnimKey Key)
	{
		int nCount = (m_KeyArray == null) ? 0 : m_KeyArray.Length;
		System.Array.Resize(ref m_KeyArray, nCount + 1);
		m_KeyArray[nCount] = Key;
	}

	public void PlayAnim(bool bLoop)
	{
		m_bLoop = bLoop;
		StartKey(0, Time.time);
	}

	public void UpdateAnim()
	{
		if (m_nKey == -1)
		{
			return;
		}

		AnimKey Key = m_KeyArray[m_nKey];
		float fTime = Time.time - m_fKeyStartTime;
		// A zero or negative duration jumps straight to the end position and scale.
		float fRatio = (Key.fDuration > 0.0f) ? Mathf.Clamp01(fTime / Key.fDuration) : 1.0f;
		Transform tr = (m_Ps != null) ? m_Ps.transform : m_Ss.transform;
		tr.position = Vector3.Lerp(Key.vStart, Key.vEnd, fRatio);
		float fScale = Mathf.Lerp(Key.fStartScale, Key.fEndScale, fRatio);
		tr.localScale = new Vector3(fScale, fScale, fScale);

		if (fTime >= Key.fDuration)
		{
			if (m_nKey + 1 < m_KeyArray.Length)
			{
				// The next key starts at this key's exact end time, not at Time.time, so lateness
				// carries over. A 2 s key started at 10 s and seen at 12.1 s starts the next key
				// at 12 s, already 0.1 s in.
				StartKey(m_nKey + 1, m_fKeyStartTime + Key.fDuration);
			}
			else if (m_bLoop)
			{
				StartKey(0, m_fKeyStartTime + Key.fDuration);
			}
			else
			{
				m_nKey = -1;
			}
		}
	}

	private void StartKey(int nKey, float fStartTime)
	{
		m_nKey = nKey;
		m_fKeyStartTime = fStartTime;
		AnimKey Key = m_KeyArray[nKey];
		GameObject go = (m_Ps != null) ? m_Ps.gameObject : m_Ss.gameObject;
		go.SetActiveRecursively(Key.bVisible);

		if (m_Ps != null)
		{
			m_Ps.PlayAnim(Key.nAnimId);
		}
		else
		{
			m_Ss.PlayAnim(m_Ss.GetAnim(Key.nAnimId).name);
		}

		// Aud_Count marks a key that plays no sound.
		if (Key.mapAudio != MapAudio.Aud_Count)
		{
			MapSpec.PlaySfx(Key.mapAudio, false);
		}
	}
}
