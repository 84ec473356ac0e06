/*
 * With two or more picks, the target is the first pick unless the second appears Red, in which
 * case it is the second; fewer picks leave the target unchanged.
 */
using UnityEngine;

public class Detector : Event
{
	public override bool CanContinue()
	{
		return picker != null && picker.PicksMade();
	}

	public override void Continue()
	{
		Player[] targets = picker.GetPickedPlayers();
		if (targets.Length > 1)
		{
			GameManager.Singleton.targetPlayer = targets[0];
			if (targets[1].CheckFaction() == Faction.Red)
			{
				GameManager.Singleton.targetPlayer = targets[1];
			}
		}
		base.Continue();
	}
}
