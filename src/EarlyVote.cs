/*
 * Once the picker has a choice, this casts a vote from the active player against the picked
 * player, then continues.
 */
using UnityEngine;

public class EarlyVote : Event
{
	public override bool CanContinue()
	{
		return picker != null && picker.PicksMade();
	}

	public override void Continue()
	{
		Player target = picker.GetPickedPlayer();
		if (target != null)
		{
			GameManager.Singleton.VoteForPlayer(target, GameManager.Singleton.activePlayer);
		}
		base.Continue();
	}
}
