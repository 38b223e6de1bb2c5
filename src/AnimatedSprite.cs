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

public class AnimatedSprite
{
	public PackedSprite m_Ps;
	public SuperSprite m_Ss;
	public AnimKey[] m_KeyArray;

	public void AddKeyFrame(AnimKey Key)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void PlayAnim(bool bLoop)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdateAnim()
	{
		throw new System.NotImplementedException("issue Map");
	}
}
