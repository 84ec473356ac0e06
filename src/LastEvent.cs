using UnityEngine;
using UnityEngine.UI;

public class LastEvent : Event
{
	[SerializeField] Image statusImage;
	[SerializeField] Text infoText;
	bool previous = true;
	int index;

	/// <summary>
	/// The player before the active one in seating order (after, when previous is false) becomes
	/// the target, and their event is shown the way the overview shows it.
	/// </summary>
	public override void Init()
	{
		Player[] players = GameManager.Singleton.GetPlayers();
		index = System.Array.IndexOf(players, GameManager.Singleton.activePlayer);
		index = (index + (previous ? players.Length - 1 : 1)) % players.Length;
		GameManager.Singleton.targetPlayer = players[index];

		PropertyTable lastEvent = players[index].GetLastEvent();
		string eventID = lastEvent["Hidden"].AsBool ? "Hidden" : lastEvent.ID;
		infoText.text = lastEvent["Hidden"].AsBool ?
			Localizer.Singleton.GetString("HiddenEventTitle") : lastEvent["Name"].AsString;
		statusImage.sprite = Resources.Load<Sprite>("EventImages/" + eventID);

		base.Init();
	}
}
