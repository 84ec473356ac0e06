/*
 * Makes the picked player the game's target once the picker has a choice, then continues.
 */
using UnityEngine;

public class InfoForTwo : Event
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
			GameManager.Singleton.targetPlayer = target;
		}
		base.Continue();
	}
}
