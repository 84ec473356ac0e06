/*
 * Ties the active player's win to another player's win. It picks a target other than the active
 * player, overrides the active player's win condition with the target's HasWon, records the target
 * and tags both players with Infatuation statuses.
 */
using UnityEngine;
using UnityEngine.UI;

public class Infatuation : Event
{
	[SerializeField] Text targetInstructionText;
	[SerializeField] Text targetText;
	public override void Init()
	{
		Player[] players = GameManager.Singleton.GetPlayers();
		int randomIndex = Mathf.FloorToInt(Random.value * (players.Length - 1));

		// Steps forward with wraparound past the active player; the start index lies from 0 to
		// Length - 2 unless Random.value is exactly 1.
		for (; players[randomIndex] == GameManager.Singleton.activePlayer; randomIndex = (randomIndex + 1) % players.Length);

		Player targetPlayer = players[randomIndex];

		GameManager.Singleton.activePlayer.SetOverrideWinCondition((Player player) => targetPlayer.HasWon());
		GameManager.Singleton.targetPlayer = targetPlayer;

		targetInstructionText.text = TextUtils.ReplacePlaceholders(eventData["TargetText"].AsString);
		targetText.text = TextUtils.ReplacePlaceholders(targetText.text).ToUpper();

		GameManager.Singleton.activePlayer.AddStatusEffect("Infatuation");
		GameManager.Singleton.targetPlayer.AddStatusEffect("InfatuationTarget");
		GameManager.Singleton.activePlayer.AddStatusTarget("Infatuation", targetPlayer);

		base.Init();
	}
}
