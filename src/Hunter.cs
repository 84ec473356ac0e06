/*
 * Once the picker has a choice, this records the picked player as the game's hunter target and
 * logs their name.
 */
using UnityEngine;

public class Hunter : Event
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
			GameManager.Singleton.hunterTarget = target;
			Debug.Log("Hunter Target is: " + GameManager.Singleton.hunterTarget.playerName);
		}
		base.Continue();
	}
}
