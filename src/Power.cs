/*
 * Gives the picked player one extra unit of voting power and the Power status once picked.
 */
using UnityEngine;

public class Power : Event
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
			GameManager.Singleton.AddVotingPower(target, 1);
			target.AddStatusEffect("Power");
		}
		base.Continue();
	}
}
