/*
 * Sets the target to the last player in the randomized list who isn't the active player, then runs
 * the base setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiddenOneRandom : Event
{
	[SerializeField] Image statusImage;
	int index;

	public override void Init()
	{
		Player[] players = GameManager.Singleton.GetRandomizedPlayerList();
		for (int i = 0; i < players.Length; i++)
			if (players[i] != GameManager.Singleton.activePlayer)
				index = i;

		GameManager.Singleton.targetPlayer = players[index];
		base.Init();
	}
}
