using UnityEngine;

/// <summary>
/// Takes two picks: the first becomes the target unless the second appears Red, in which case the
/// second is used.
/// </summary>
public class Detector : Event
{
	public override bool CanContinue()
	{
		return picker != null && picker.PicksMade();
	}

	public override void Continue()
	{
		Player[] target = picker.GetPickedPlayers();
		// With fewer than two picks, targetPlayer is left as it was.
		if (target.Length > 1)
		{
			GameManager.Singleton.targetPlayer = target[0];
			if (target[1].CheckFaction() == Faction.Red)
			{
				GameManager.Singleton.targetPlayer = target[1];
			}
		}
		base.Continue();
	}
}
