using UnityEngine;
using UnityEngine.UI;

public class Grudge : Event
{
	[SerializeField] Text targetInstructionText;
	[SerializeField] Text targetText;
	public override void Init()
	{
		Player[] players = GameManager.Singleton.GetPlayers();
		// Uses Length - 1, so the last index is never the starting point, but the loop below can
		// still reach it.
		int randomIndex = Mathf.FloorToInt(Random.value * (players.Length - 1));

		// Steps forward with wraparound until it finds a player who is neither active nor
		// Ambassador; after a full round without one, an Ambassador is taken.
		int steps = 0;
		for (; players[randomIndex] == GameManager.Singleton.activePlayer || players[randomIndex].HasStatusEffect("Ambassador") && steps < players.Length; randomIndex = (randomIndex + 1) % players.Length, steps++); //attempted to make it so that it wont pick the current player or the ambassador 

		Player targetPlayer = players[randomIndex];

		// The win condition holds only when the vote-killed player is this captured target.
		GameManager.Singleton.activePlayer.SetOverrideWinCondition((Player player) => GameManager.Singleton.voteKilledPlayer != null && GameManager.Singleton.voteKilledPlayer == targetPlayer);
		GameManager.Singleton.targetPlayer = targetPlayer;

		GameManager.Singleton.activePlayer.AddStatusEffect("Grudge");
		GameManager.Singleton.targetPlayer.AddStatusEffect("GrudgeTarget");
		GameManager.Singleton.activePlayer.AddStatusTarget("Grudge", targetPlayer);

		targetInstructionText.text = TextUtils.ReplacePlaceholders(eventData["TargetText"].AsString);
		// Fills in placeholders, which presumably use targetPlayer, so it must run after
		// targetPlayer is set.
		targetText.text = TextUtils.ReplacePlaceholders(targetText.text).ToUpper();
		base.Init();
	}
}
