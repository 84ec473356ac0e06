/*
 * Shows one event or role as a menu button: SetItemData fills every child text with the item's
 * name and every child image with its sprite. Update keeps the images dimmed while GameManager
 * reports the item disabled, unless alwaysEnabled holds them at full opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SetMenuButton : MonoBehaviour
{
    public enum ItemType { Event, Role }

    private ItemType type;
    [SerializeField]
    private float bannedAlpha;
    private PropertyTable itemData;
    public bool alwaysEnabled;

    public void SetItemData(PropertyTable newItemData, ItemType newItemType = ItemType.Event)
    {
        itemData = newItemData;
        type = newItemType;

        var texts = GetComponentsInChildren<TextMeshProUGUI>();
        foreach (var text in texts)
        {
            text.text = itemData["Name"].AsString;
        }
        // Events load from EventImages and roles from StatusIcons, both by item ID; if no sprite
        // is found, the current images are kept.
        var img = type == ItemType.Event ? 
            Resources.Load<Sprite>("EventImages/" + itemData.ID) : 
            Resources.Load<Sprite>("StatusIcons/" + itemData.ID);
        if (img != null)
        {
            var imgs = GetComponentsInChildren<Image>();
            foreach (var im in imgs)
            {
                im.sprite = img;
            }
        }
        SetEnabled(
            alwaysEnabled ||
            (type == ItemType.Event ? 
                GameManager.Singleton.IsEventEnabled(itemData) :
                GameManager.Singleton.IsRoleEnabled(itemData))
        );
    }

    private void Update()
    {
        if (alwaysEnabled) return;

        SetEnabled(
            type == ItemType.Event ? 
                GameManager.Singleton.IsEventEnabled(itemData) :
                GameManager.Singleton.IsRoleEnabled(itemData)
        );
    }

    private void SetEnabled(bool isEnabled)
    {
        var images = GetComponentsInChildren<Image>();
        foreach (var img in images)
        {
            // Only alpha changes: 1 when enabled, bannedAlpha when not.
            img.color = new Color(img.color.r, img.color.g, img.color.b, isEnabled ? 1 : bannedAlpha);
        }
    }
}
