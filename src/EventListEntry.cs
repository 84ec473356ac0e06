/*
 * Shows one event's name, description and public or hidden markers from a PropertyTable. Its
 * checkbox follows game state: it is shown when the start screen opens and hidden once a game
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventListEntry : MonoBehaviour
{
    [SerializeField] Text eventName;
    [SerializeField] Text eventDescription;
    [SerializeField] Button enabledCheck;

    [SerializeField] Button checkBox;

    [SerializeField] GameObject typePublic;
    [SerializeField] GameObject typeHidden;

    public PropertyTable EventData { get; private set; }

    private void Awake()
    {
        GameManager.Singleton.StartScreenOpened += delegate { checkBox.gameObject.SetActive(true); };
        GameManager.Singleton.GameStarted += delegate { checkBox.gameObject.SetActive(false); };
    }

    public void SetEvent(PropertyTable eventData)
    {
        EventData = eventData;

        // Line breaks in the name become spaces so the name fits a single-line label.
        eventName.text = eventData["Name"].AsString.Replace('\n', ' ');
        eventDescription.text = TextUtils.ReplacePlaceholders(eventData["Description"].AsString);

        // The enabled mark is shown only while the event is not banned.
        enabledCheck.gameObject.SetActive(!EventData["Banned"].AsBool);

        typePublic.SetActive(EventData["Public"].AsBool);
        typeHidden.SetActive(EventData["Hidden"].AsBool);
    }

    public void SetEventBanned(bool banned)
    {
        // Writes into the shared table, so any view reading this event later sees the new state;
        // this entry's own visuals are not refreshed here.
        EventData["Banned"].AsBool = banned;
    }
}
