/*
 * Rebuilds a reference list of the current game's event deck each time GameManager raises
 * GameSeeded. Public events go in one grid. If any deck event is hidden, a spacer, a banner, a
 * second spacer and a second grid for hidden events are added, and a made-up "Hidden" reminder
 * table is put at the front of the deck. eventEntries maps each table to its entry so SelectEvent
 * can move the one indicator. The string overload searches the rebuilt deck by ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventReference : MonoBehaviour
{
    [SerializeField] RectTransform eventListParent;
    [SerializeField] GameObject eventListEntry;
    [SerializeField] GameObject gridLayout;
    [SerializeField] GameObject hiddenAgendaBanner;
    [SerializeField] GameObject spacer;

    [Header("Selected Event")]
    [SerializeField] Text selectedEventName;
    [SerializeField] Text selectedEventDescription;
    [SerializeField] Image selectedEventImage;



    Dictionary<PropertyTable, Transform> eventEntries = new Dictionary<PropertyTable, Transform>();
    PropertyTable selectedEvent;

    [SerializeField] GameObject selectedIndicatorPrefab;
    GameObject selectedIndicator;

    /// <summary>
    /// A copy of GameManager's deck, possibly with the reminder table in front; it is null until
    /// the first GameSeeded.
    /// </summary>
    List<PropertyTable> eventDeck;

    void Awake()
    {
        // Uses this object's own transform when no list parent is assigned.
        if (eventListParent == null)
            eventListParent = transform as RectTransform;

        selectedIndicator = Instantiate(selectedIndicatorPrefab);

        GameManager.Singleton.GameSeeded += delegate {
            // The indicator is parked on this object first and the loop skips it, which matters
            // when the list parent is this same transform.
            selectedIndicator.transform.SetParent(transform, false);
            foreach (Transform child in eventListParent)
                if (child.gameObject != selectedIndicator)
                    Destroy(child.gameObject);

            // Cleared so that the first entry of the new deck becomes the selection.
            selectedEvent = null;
            eventEntries = new Dictionary<PropertyTable, Transform>();

            //Create a grid layout to hold the non-hidden agendas
            GameObject publicListLayout = Instantiate(gridLayout);
            Transform publicListTransform = publicListLayout.transform;
            publicListTransform.SetParent(eventListParent, false);

            //Make a copy of the event deck so we can add in a hidden agenda reminder banner at the top
            eventDeck = new List<PropertyTable>(GameManager.Singleton.EventDeck);

            Transform hiddenListTransform = null;

            // hiddenListTransform stays null unless a hidden event exists; hidden entries only
            // appear in that case, so they always get a parent.
            bool hiddenInDeck = eventDeck.Any(eventTable => eventTable["Hidden"].AsBool);
            if (hiddenInDeck)
            {
                PropertyTable hiddenEventTable = new PropertyTable("Hidden");
                hiddenEventTable["Name"].AsString = Localizer.Singleton.GetString("HiddenEventTitle");
                hiddenEventTable["Description"].AsString = Localizer.Singleton.GetString("HiddenEventDescription");
                hiddenEventTable["Hidden"].AsBool = true;
                // Placed at index 0, so when hidden events exist the reminder is the first entry,
                // sits in the hidden grid and becomes the initial selection.
                eventDeck.Insert(0, hiddenEventTable);

                GameObject spacerObject = Instantiate(spacer);
                spacerObject.transform.SetParent(eventListParent, false);

                GameObject bannerObject = Instantiate(hiddenAgendaBanner);
                bannerObject.transform.SetParent(eventListParent, false);

                GameObject spacerObject2 = Instantiate(spacer);
                spacerObject2.transform.SetParent(eventListParent, false);

                GameObject hiddenListLayout = Instantiate(gridLayout);
                hiddenListTransform = hiddenListLayout.transform;
                hiddenListTransform.SetParent(eventListParent, false);
            }

            foreach (PropertyTable eventData in eventDeck)
            {
                GameObject entry = Instantiate(eventListEntry);
                // Each table may appear only once in the deck, since Add throws on a duplicate
                // key.
                eventEntries.Add(eventData, entry.transform);

                Transform entryParent = eventData["Hidden"].AsBool ? hiddenListTransform : publicListTransform;

                entry.transform.SetParent(entryParent, false);
                // Entries in this reference list are always enabled.
                entry.GetComponent<SetMenuButton>().alwaysEnabled = true;
                entry.GetComponent<SetMenuButton>().SetItemData(eventData, SetMenuButton.ItemType.Event);
                PropertyTable closureEventData = eventData;
                entry.GetComponentInChildren<Button>().onClick.AddListener(delegate {
                    SelectEvent(closureEventData);
                });
                if (selectedEvent == null)
                    SelectEvent(eventData);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(eventListParent);
        };
    }

    public void SelectEvent(PropertyTable eventData)
    {
        selectedEvent = eventData;

        selectedEventName.text = selectedEvent["Name"].AsString;
        string description = string.Empty;
        if(selectedEvent["Hidden"].AsBool)
            description += Localizer.Singleton.GetString("EventHidden") + " - ";
        description += TextUtils.ReplacePlaceholders(selectedEvent["Description"].AsString);
        selectedEventDescription.text = description;

        Sprite spr = Resources.Load<Sprite>("EventImages/" + selectedEvent.ID);
        if (spr != null)
            selectedEventImage.sprite = spr;

        // eventData must come from the current deck, or the eventEntries lookup throws.
        selectedIndicator.transform.SetParent(eventEntries[eventData], false);
    }

    public void SelectEvent(string id)
    {
        // Linear search by ID where the first match wins; an unknown ID changes nothing.
        foreach(PropertyTable eventData in eventDeck)
        {
            if (eventData.ID == id)
            {
                SelectEvent(eventData);
                return;
            }
        }
    }
}
