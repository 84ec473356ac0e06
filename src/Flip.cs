/*
 * Switches the active player's faction: Blue becomes Red and gets Infected, and any other faction
 * becomes Blue and gets Cured. When SetFaction refuses the change, the LoyalMessage text is shown
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flip : Event
{
	public override void Init()
	{
		Player player = GameManager.Singleton.activePlayer;
		if (player.playerFaction == Faction.Blue)
		{
			if (player.SetFaction(Faction.Red))
			{
				player.AddStatusEffect("Infected");
				instructions = eventData["RedMessage"].AsString;

			}
			else
			{
				instructions = eventData["LoyalMessage"].AsString;
			}
		}
		else
		{
			if (player.SetFaction(Faction.Blue))
			{
				player.AddStatusEffect("Cured");
				instructions = eventData["BlueMessage"].AsString;
			}
			else
			{
				instructions = eventData["LoyalMessage"].AsString;
			}
		}
		base.Init();
	}
}
