/*
 * Swaps factions between the active player and the picked player unless either of them is Loyal.
 */
using UnityEngine;

public class Swap : Event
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
			if (!GameManager.Singleton.activePlayer.HasStatusEffect("Loyal") && !target.HasStatusEffect("Loyal"))
			{
				// Statuses are added only when the factions differ. The target's faction is saved
				// first because it is overwritten before the active player takes it.
				if (GameManager.Singleton.activePlayer.playerFaction != target.playerFaction)
				{
					GameManager.Singleton.activePlayer.AddStatusEffect("Swap");
					target.AddStatusEffect("SwapTarget");
				}
				Faction swapFaction = target.playerFaction;
				target.SetFaction(GameManager.Singleton.activePlayer.playerFaction);
				GameManager.Singleton.activePlayer.SetFaction(swapFaction);
			}
		}
		base.Continue();
	}
}
