/*
 * Builds the event menu from GameManager's set tables. Each pack-flagged set gets a tab header, a
 * layout of its events and a spacer. Each preset-flagged set gets a button. Selecting an event
 * fills the detail panel and moves one shared indicator under that entry. Presets and the ban
 * button both work by flipping the "Banned" flag in the shared event tables and updating preset
 * highlights. Update reads purchase and ban state every frame to pick the ban button label and dim
 * the image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventMenu : MonoBehaviour
{
    [Header("Presets")]
    [SerializeField] GameObject buyDescription;
    [SerializeField] RectTransform presetLayout;
    [SerializeField] GameObject presetButton;
    [Header("Events")]
    [SerializeField] RectTransform eventLayout;
    [SerializeField] GameObject packTab;
    [SerializeField] GameObject spacer;
    [SerializeField] GameObject bottomSpacer;
    [SerializeField] GameObject packLayout;
    [SerializeField] GameObject eventEntry;
    [Header("Selected Event")]
    [SerializeField] Text selectedEventName;
    [SerializeField] Text selectedEventDescription;
    [SerializeField] Image selectedEventImage;
    /// <summary>
    /// Alpha given to the selected event's image when it is banned or not purchased; in every other
    /// case the image is fully opaque.
    /// </summary>
    [SerializeField] float bannedEventAlpha;
    [SerializeField] GameObject banButton;
    Text banButtonText;
    
    /// <summary>
    /// Stays null until Start selects the first event it creates; Update does nothing while it is
    /// null.
    /// </summary>
    PropertyTable selectedEvent;

    [SerializeField] GameObject selectionIndicatorPrefab;
    /// <summary>
    /// A single instance that is reparented under whichever entry is selected, so no more than one
    /// entry shows it.
    /// </summary>
    GameObject selectionIndicator;

    List<PresetButton> presetButtons = new List<PresetButton>();

    void Start()
    {
        List<PropertyTable> tables = GameManager.Singleton.eventSetData;
        Dictionary<string, List<string>> eventSets = GameManager.Singleton.eventSets;

        selectionIndicator = Instantiate(selectionIndicatorPrefab);

        foreach(PropertyTable table in tables)
        {
            if (!table["IsPack"].AsBool)
                continue;

            GameObject newTab = Instantiate(packTab);
            // The pack name gets a leading space and is lowercased, so "Base" becomes " base".
            newTab.GetComponentInChildren<Text>().text = string.Format(" {0}", table["Name"].AsString).ToLower();
            newTab.transform.SetParent(eventLayout, false);

            GameObject newPackLayout = Instantiate(packLayout);
            newPackLayout.transform.SetParent(eventLayout, false);
            // Every pack-flagged table needs an entry in eventSets under its ID, or this indexer
            // throws.
            foreach (string set in eventSets[table.ID])
            {
                PropertyTable eventData = GameManager.Singleton.GetEventData(set);
                GameObject newEventEntry = Instantiate(eventEntry);
                newEventEntry.transform.SetParent(newPackLayout.transform, false);
                newEventEntry.GetComponent<SetMenuButton>().SetItemData(eventData, SetMenuButton.ItemType.Event);
                // Captured by the click handler so that each button selects its own event.
                PropertyTable closureEventData = eventData;
                newEventEntry.GetComponentInChildren<Button>().onClick.AddListener(delegate {
                    SelectEvent(closureEventData);
                    selectionIndicator.transform.SetParent(newEventEntry.transform, false);
                });
                // The first event of the first pack becomes the initial selection.
                if (selectedEvent == null)
                {
                    SelectEvent(eventData);
                    selectionIndicator.transform.SetParent(newEventEntry.transform, false);
                }
            }

            GameObject newSpacer = Instantiate(spacer);
            newSpacer.transform.SetParent(eventLayout, false);
        }

        GameObject newBottomSpacer = Instantiate(bottomSpacer);
        newBottomSpacer.transform.SetParent(eventLayout, false);

        // Forces the layout pass now so that list sizes are correct before the first frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(eventLayout);

        PropertyTable[] allEventData = GameManager.Singleton.EventData;
        foreach(PropertyTable set in tables)
        {
            if (!set["IsPreset"].AsBool)
                continue;

            GameObject presetObject = Instantiate(presetButton);
            presetObject.transform.SetParent(presetLayout, false); 
            TextMeshProUGUI[] texts = presetObject.GetComponentsInChildren<TextMeshProUGUI>();
            foreach(TextMeshProUGUI text in texts)
                text.text = set["Name"].AsString;
            PropertyTable closurePreset = set;
            PresetButton presetButtonComponent = presetObject.GetComponent<PresetButton>();
            presetObject.GetComponentInChildren<Button>().onClick.AddListener(delegate {
                // A preset bans every event in GameManager.EventData, then unbans only the IDs in
                // its own set. The result is that exactly the preset's events are enabled.
                foreach (PropertyTable table in allEventData)
                    table["Banned"].AsBool = true;

                foreach (string id in eventSets[closurePreset.ID])
                    GameManager.Singleton.GetEventData(id)["Banned"].AsBool = false;

                // Highlights only the clicked preset, comparing components by reference.
                foreach(PresetButton presetElement in presetButtons)
                    presetElement.SetSelected(presetElement == presetButtonComponent);
            });

            presetButtons.Add(presetButtonComponent);
        }

        banButton.GetComponentInChildren<Button>().onClick.AddListener(ToggleSelectedEventBan);
        banButtonText = banButton.GetComponentInChildren<Text>();
    }

    void Update()
    {
        if(selectedEvent != null)
        {
            bool purchased = GameManager.Singleton.HasPurchasedEvent(selectedEvent);
            bool banned    = selectedEvent["Banned"].AsBool;
            // Without "Pack01", the ban button is replaced by the buy description for every event.
            if(!GameManager.Singleton.HasBoughtPack("Pack01"))
            {
                banButton.SetActive(false);
                buyDescription.SetActive(true);
            }
            else
            {
                banButton.SetActive(true);
                buyDescription.SetActive(false);
                // Shows "EventBuy" for an unpurchased event; otherwise shows enable or disable
                // depending on the current ban flag.
                if(!purchased)
                    banButtonText.text = Localizer.Singleton.GetString("EventBuy");
                else
                    banButtonText.text = banned ? Localizer.Singleton.GetString("EventEnable") : Localizer.Singleton.GetString("EventDisable");
            }
            // Only alpha changes; the image's RGB is kept.
            selectedEventImage.color = new Color(selectedEventImage.color.r,
                                                 selectedEventImage.color.g,
                                                 selectedEventImage.color.b,
                                                 banned || !purchased ? bannedEventAlpha : 1f);
        }
    }

    public void SelectEvent(PropertyTable newSelectedEvent)
    {
        selectedEvent = newSelectedEvent;
        selectedEventName.text = selectedEvent["Name"].AsString.Replace('\n', ' ');
        // Hidden events get the localized hidden label and " - " in front of the description.
        string description = string.Empty;
        if(selectedEvent["Hidden"].AsBool)
            description += Localizer.Singleton.GetString("EventHidden") + " - ";
        description += TextUtils.ReplacePlaceholders(selectedEvent["Description"].AsString);
        selectedEventDescription.text = description;

        // Loads from Resources/EventImages by event ID; if no sprite exists, the previous sprite
        // stays.
        Sprite spr = Resources.Load<Sprite>("EventImages/" + selectedEvent.ID);
        if(spr != null)
            selectedEventImage.sprite = spr;
    }

    public void ToggleSelectedEventBan()
    {
        if(selectedEvent != null)
        {
            if (GameManager.Singleton.HasPurchasedEvent(selectedEvent))
            {
                // A manual toggle means the ban set may no longer match any preset, so all preset
                // highlights are cleared.
                selectedEvent["Banned"].AsBool = !selectedEvent["Banned"].AsBool;
                foreach (PresetButton presetElement in presetButtons)
                    presetElement.SetSelected(false);
            }
            else
            {
                // For an unpurchased event, raises this menu's pull tab and opens the buy popup
                // instead of toggling.
                GetComponentInChildren<PullTab>().SetUpState(true);
                GameManager.Singleton.OpenBuyPopup();
            }
        }
    }
}
