/*
 * Names two players who started on the same team. With fewer than four players, the active player
 * is the first target and alternate instructions are shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwoFriends : Event
{
	[SerializeField] Text targets;
	[SerializeField] Text targetInstructions;

	public override void Init()
	{
		Player[] players = GameManager.Singleton.GetRandomizedPlayerList();
		int playerCount = GameManager.Singleton.GetPlayers().Length;
		if(playerCount < 4)
        {
			GameManager.Singleton.targetPlayer = GameManager.Singleton.activePlayer;
		}
		else
        {
			// Takes the first other player in the randomized list whose apparent initial team has
			// more than one member, so a partner can exist.
			for (int i = 0; i < players.Length; i++)
				if (players[i] != GameManager.Singleton.activePlayer && GameManager.Singleton.GetApparentInitialTeamCount(players[i].CheckInitialFaction()) > 1)
				{
					GameManager.Singleton.targetPlayer = players[i];
					break;
				}
		}
		

		// targetPlayer2 ends as the last remaining player who shares the first target's apparent
		// initial faction.
		for (int i = 0; i < players.Length; i++)
			if (players[i] != GameManager.Singleton.activePlayer && players[i] != GameManager.Singleton.targetPlayer)
			{
				if (players[i].CheckInitialFaction() == GameManager.Singleton.targetPlayer.CheckInitialFaction())
					GameManager.Singleton.targetPlayer2 = players[i];
			}
		if(playerCount < 4)
        {
			instructions = eventData["AltInstructions"].AsString;
        }
		targets.text = TextUtils.ReplacePlaceholders(targets.text);
		targetInstructions.text = Localizer.Singleton.GetString("TargetTwoFriends");
		base.Init();
	}
}
