using UnityEngine;

/// <summary>
/// The map's short cut-scenes: the sprite plays the scene's animation, then the scene ends by
/// itself (the train's move loops until stopped). The bank holds the side's gold, one coin slot
/// per gold piece.
/// </summary>
public class ScenePlayer : MonoBehaviour {
	public const float SCENE_TIME = 2.0f;
	public const int COIN_PER_ROW = 10;
	public const float COIN_STEP = 12.0f;

	public PackedSprite m_SceneSprite;
	public SpriteText m_MoneyText;

	private MapSpec m_MapSpec;
	private Sce_Type m_Sce = Sce_Type.Sce_Count;
	private float m_fStartTime;

	public void SetMapSpec(MapSpec map)
	{
		m_MapSpec = map;
		m_SceneSprite.renderer.enabled = false;
	}

	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nStationCount)
	{
		m_Sce = Sce;
		m_fStartTime = Time.time;
		m_SceneSprite.renderer.enabled = true;
		m_SceneSprite.PlayAnim(Sce.ToString());
		m_MoneyText.Text = nMoney.ToString();
	}

	/// <summary>
	/// False once the scene is over; bWasPlaying tells that one was running until now.
	/// </summary>
	public bool IsPlaying(ref bool bWasPlaying)
	{
		if (m_Sce == Sce_Type.Sce_Count)
		{
			return false;
		}
		if (m_Sce != Sce_Type.Sce_TrainMove && Time.time - m_fStartTime >= SCENE_TIME)
		{
			bWasPlaying = true;
			StopScene();
			return false;
		}
		return true;
	}

	public void StopScene()
	{
		m_Sce = Sce_Type.Sce_Count;
		m_SceneSprite.renderer.enabled = false;
	}

	public void ForceStopScene()
	{
		StopScene();
	}

	public void ClientPlaying()
	{
		bool bWasPlaying = false;
		IsPlaying(ref bWasPlaying);
	}

	/// <summary>
	/// The coin of slot nMoney has reached the bank.
	/// </summary>
	public void AddMoney(int nMoney)
	{
		m_MoneyText.Text = (nMoney + 1).ToString();
	}

	public Vector2 GetMoneyPosition(int nMoneyId)
	{
		Vector3 vPos = transform.localPosition;
		return new Vector2(vPos.x + (nMoneyId % COIN_PER_ROW) * COIN_STEP, vPos.y + (nMoneyId / COIN_PER_ROW) * COIN_STEP);
	}
}
