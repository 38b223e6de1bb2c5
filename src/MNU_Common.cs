/*
 * Plays menu sound effects by index from an inspector array through one AudioSource, applying the
 * saved effects volume on each call.
 */
using UnityEngine;

public class MNU_Common : MonoBehaviour 
{
	public AudioClip[] m_audioArray;
	public AudioSource m_audioSrc;

	public void PlaySfx(int nSfxIdx)
	{
		if (m_audioSrc != null &&
			nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
		{
			m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
			// PlayOneShot layers the clip over whatever the source is playing, while PlayOnlySfx
			// swaps the source's clip and restarts it.
			m_audioSrc.PlayOneShot(m_audioArray[nSfxIdx]);
		}
	}

	public void PlayOnlySfx(int nSfxIdx)
	{
		if (m_audioSrc != null &&
			nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
		{
			m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
			m_audioSrc.clip = m_audioArray[nSfxIdx];
			m_audioSrc.Play();
		}
	}

	public bool IsPlayingSfx()
	{
		if (m_audioSrc != null)
		{
			return m_audioSrc.isPlaying;
		}
		
		return false;
	}
}
