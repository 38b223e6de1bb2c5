using UnityEngine;

/// <summary>
/// The runner played from the desktop: Space or the Jump button jumps, the down arrow crouches
/// until it is released or the up arrow is pressed, and a click shoots at the mouse.
/// </summary>
public class ATT_PlayerHumanController : ATT_PlayerActions
{
	public ATT_PlayerHumanController(ATT_Player player) : base(player) { }

	public override void UpdateActions()
	{
		base.UpdateActions();

		if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Jump"))
			Action(PLAYER_ACTION.PA_JUMP);
		else if (Input.GetKeyDown(KeyCode.DownArrow))
			Action(PLAYER_ACTION.PA_BEND_DOWN);
		else if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow))
			Action(PLAYER_ACTION.PA_GET_UP);

		if (Input.GetMouseButtonDown(0))
		{
			ShootAtPosition(Tools.GetMousePosition());
			Action(PLAYER_ACTION.PA_SHOOT);
		}
	}
}
