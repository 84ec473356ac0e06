/*
 * Lists displayable statuses as icon buttons and shows the selected one's name, description and
 * icon, moving one shared indicator under its entry. A status without its own entry is shown
 * through the status named by its "ReferTo" value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReferenceMenu : MonoBehaviour
{
    [Header("Layout")]
    [SerializeField] RectTransform statusLayout;
    [SerializeField] GameObject statusEntry;

    [Header("Selected Status")]
    [SerializeField] Text selectedStatusName;
    [SerializeField] Text selectedStatusDescription;
    [SerializeField] Image selectedStatusImage;

    [SerializeField] GameObject selectionIndicatorPrefab;
    GameObject selectionIndicator;
    
    Dictionary<PropertyTable, Transform> statusEntries = new Dictionary<PropertyTable, Transform>();
    PropertyTable selectedStatus;

    void Start()
    {
        selectionIndicator = Instantiate(selectionIndicatorPrefab);

        PropertyTable[] statusData = GameManager.Singleton.StatusData;

        foreach(PropertyTable statusTable in statusData)
        {
            // Skips tables with no "Description" key or with "DoNotDisplay" set; only the
            // remaining tables get entries and can be selected directly.
            if (!statusTable.Contains("Description") || statusTable["DoNotDisplay"].AsBool)
                continue;
            GameObject statusObject = Instantiate(statusEntry);

            statusEntries.Add(statusTable, statusObject.transform);

            statusObject.transform.SetParent(statusLayout, false);
            Sprite spr = Resources.Load<Sprite>("StatusIcons/" + statusTable.ID);
            statusObject.GetComponentInChildren<Image>().sprite = spr;
            PropertyTable closureStatus = statusTable;
            statusObject.GetComponentInChildren<Button>().onClick.AddListener(delegate { SelectStatus(closureStatus); });
            // The first listed status becomes the initial selection.
            if(selectedStatus == null)
                SelectStatus(statusTable);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(statusLayout);
    }

    public void SelectStatus(PropertyTable status)
    {
        // A status with no entry is redirected to its "ReferTo" status. If that status has no
        // entry either, the call returns and the current selection stays. For example, selecting a
        // skipped status that refers to a listed one shows the listed one.
        if(!statusEntries.ContainsKey(status))
        {
            PropertyTable refersTo = GameManager.Singleton.GetStatusData(status["ReferTo"].AsString);
            
            if (!statusEntries.ContainsKey(refersTo))
                return;

            selectedStatus = refersTo;
        }
        else
            selectedStatus = status;

        selectedStatusName.text = selectedStatus["Name"].AsString;
        selectedStatusDescription.text = selectedStatus["Description"].AsString;

        // If no icon sprite exists for the ID, the image is left with no sprite.
        selectedStatusImage.sprite = Resources.Load<Sprite>("StatusIcons/" + selectedStatus.ID);

        selectionIndicator.transform.SetParent(statusEntries[selectedStatus], false);
    }
}
