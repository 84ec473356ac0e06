/*
 * Moves the picked player to the active player's side: Red if the active player is Red, otherwise
 * Blue. The Injection status is added only when SetFaction accepts the change.
 */
using UnityEngine;

public class Injection : Event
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
			if (GameManager.Singleton.activePlayer.playerFaction == Faction.Red)
			{
				if (target.SetFaction(Faction.Red))
				{
					target.AddStatusEffect("Injection");
				}
			}
			else
			{
				if (target.SetFaction(Faction.Blue))
				{
					target.AddStatusEffect("Injection");
				}
			}
		}
		base.Continue();
	}
}
