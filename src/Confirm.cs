/*
 * Swaps in the InstructionsNew text when the active player's faction differs from their starting
 * faction.
 */
using UnityEngine;
using UnityEngine.UI;

public class Confirm : Event
{
	public override void Init()
	{
		Player player = GameManager.Singleton.activePlayer;
		if(player.playerFaction != player.playerInitialFaction)
		{
			instructions = eventData["InstructionsNew"].AsString;
		}
		base.Init();
	}
}
