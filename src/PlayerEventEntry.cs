/*
 * Fills one list row with a player's most recent event. It shows an image loaded by event ID, with
 * "Hidden" events using a shared image and a localized title, plus the player's name and a title
 * numbered by the row's position among its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerEventEntry : MonoBehaviour
{
    [SerializeField]
    private Image eventImage;

    [SerializeField]
    private Text playerName;

    [SerializeField]
    private Text eventName;

    public void SetPlayer(Player player)
    {
        PropertyTable lastEvent = player.GetLastEvent();

        string eventID = lastEvent["Hidden"].AsBool ? "Hidden" : lastEvent.ID;

        eventImage.sprite = Resources.Load("EventImages/" + eventID, typeof(Sprite)) as Sprite;

        // Numbering is one-based, so the first sibling row reads "1. ".
        int eventOrder = transform.GetSiblingIndex()+1;

        playerName.text = "- " + player.playerName;

        string eventString = lastEvent["Hidden"].AsBool ?
            Localizer.Singleton.GetString("HiddenEventTitle") : lastEvent["Name"].AsString;
            
        eventName.text = eventOrder.ToString() + ". " + eventString;
    }
}
