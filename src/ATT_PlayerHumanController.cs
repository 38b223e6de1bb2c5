using UnityEngine;

/// <summary>
/// The runner played from the desktop: Space or the Jump button jumps, the down arrow crouches
/// until it is released or the up arrow is pressed, and a click shoots at the mouse. Online, what
/// the runner does on this input goes to the other side, whose runner mirrors it.
/// </summary>
public class ATT_PlayerHumanController : ATT_PlayerActions
{
	public ATT_PlayerHumanController(ATT_Player player) : base(player) { }

	public override void UpdateActions()
	{
		base.UpdateActions();

		if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Jump"))
			Give(PLAYER_ACTION.PA_JUMP);
		else if (Input.GetKeyDown(KeyCode.DownArrow))
			Give(PLAYER_ACTION.PA_BEND_DOWN);
		else if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow))
			Give(PLAYER_ACTION.PA_GET_UP);

		if (Input.GetMouseButtonDown(0))
		{
			ShootAtPosition(Tools.GetMousePosition());
			Give(PLAYER_ACTION.PA_SHOOT);
		}
	}

	void Give(PLAYER_ACTION action)
	{
		ATT_Engine att = ATT_Engine.Instance;
		if (Action(action) && att.m_NetBehavior != NetworkBehavior.None)
			att.m_NetInterface.SetPlayerAction((int)action, m_v2ShootPos);
	}
}
