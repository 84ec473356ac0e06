/*
 * Targets the picked player. When that player is Red both actually and apparently, and the active
 * player isn't Red, the active player turns Red and gets the Undercover status.
 */
using UnityEngine;

public class Undercover : Event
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

			if(target.playerFaction == Faction.Red && target.CheckFaction() == Faction.Red && GameManager.Singleton.activePlayer.playerFaction != Faction.Red)
            {
				GameManager.Singleton.activePlayer.SetFaction(Faction.Red);
				GameManager.Singleton.activePlayer.AddStatusEffect("Undercover");
			}
		}
		base.Continue();
	}
}
