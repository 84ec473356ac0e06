/*
 * Names two players of different apparent factions, or explains that everyone appears to be on one
 * team.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneOfTwo : Event
{
	[SerializeField] Text targets;
	[SerializeField] Text targetInstructions;

	public override void Init()
	{
		// When either apparent faction count is zero, no mixed pair can exist, so the AllSameTeam
		// texts are used instead.
		if (GameManager.Singleton.GetApparentFactionCount(Faction.Blue) == 0 || GameManager.Singleton.GetApparentFactionCount(Faction.Red) == 0)
		{
			instructions = eventData["AllSameTeam"].AsString;
			targets.text = eventData["AllSameTeamTarget"].AsString;
			base.Init();
		}
		else
		{
			Player[] players = GameManager.Singleton.GetRandomizedPlayerList();

			for (int i = 0; i < players.Length; i++)
				if (players[i] != GameManager.Singleton.activePlayer)
				{
					GameManager.Singleton.targetPlayer = players[i];
				}
			// targetPlayer2 ends as the last remaining player whose apparent faction differs from
			// the first target's; it is written only on a match.
			for (int i = 0; i < players.Length; i++)
				if (players[i] != GameManager.Singleton.activePlayer && players[i] != GameManager.Singleton.targetPlayer)
				{
					if (players[i].CheckFaction() != GameManager.Singleton.targetPlayer.CheckFaction())
						GameManager.Singleton.targetPlayer2 = players[i];
				}

			if (GameManager.Singleton.targetPlayer2 == null)
			{
				instructions = eventData["RememberText"].AsString;
			}

			targets.text = TextUtils.ReplacePlaceholders(targets.text);
			targetInstructions.text = Localizer.Singleton.GetString("TargetOneOfTwo");
			base.Init();
		}		
	}
}
