/*
 * Once the picker has a choice, this silences the picked player and tags them Brig before moving
 * on.
 */
using UnityEngine;

public class Brig : Event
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
			GameManager.Singleton.SilencePlayer(target);
			target.AddStatusEffect("Brig");
		}
		base.Continue();
	}
}
