/*
 * Player controller that adds no behaviour of its own and forwards Destroy and UpdateActions to
 * CAP_PlayerActions.
 */
using UnityEngine;

public class CAP_PlayerAIController : CAP_PlayerActions
{
	public CAP_PlayerAIController(CAP_Player player) : base(player)
	{
	}

	public override void	Destroy()
	{
		base.Destroy();
	}

	public override void	UpdateActions()
	{
		base.UpdateActions();
	}
}
