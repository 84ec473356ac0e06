/*
 * Marks the active player as Ambassador and fills two texts from the active player's event data.
 * Red players get the placeholder-filled virus instructions, and every player sees the WorksFor
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ambassador : Event
{
	[SerializeField] Text TheInstructions;
	[SerializeField] Text worksFor;
	PropertyTable ambassadorEvent;

	public override void Init()
	{
		// base.Init runs first, so the texts below are written after the base fills its own
		// instruction text.
		base.Init();

		ambassadorEvent = GameManager.Singleton.GetActivePlayerEventData();
		GameManager.Singleton.activePlayer.AddStatusEffect("Ambassador");
		if (GameManager.Singleton.activePlayer.playerFaction == Faction.Red)
		{
			TheInstructions.text = ambassadorEvent["VirusInstructions"].AsString;
			TheInstructions.text = TextUtils.ReplacePlaceholders(TheInstructions.text);
		}
		worksFor.text = ambassadorEvent["WorksFor"].AsString;
	}
}
