/*
 * Protects the picked player from votes once the picker has a choice, then continues.
 */
using UnityEngine;
using UnityEngine.UI;

public class NegativeVote : Event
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
			target.ProtectFromVote();
		}
		base.Continue();
	}
}
