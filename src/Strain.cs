/*
 * Overrides the active player's win condition so they win only if they are the player killed by
 * vote.
 */
using UnityEngine;

public class Strain : Event
{
	public override void Init()
	{
		base.Init();

		GameManager.Singleton.activePlayer.SetOverrideWinCondition((Player player) => GameManager.Singleton.voteKilledPlayer != null && GameManager.Singleton.voteKilledPlayer == player);
		GameManager.Singleton.activePlayer.AddStatusEffect("Strain");
	}
}
