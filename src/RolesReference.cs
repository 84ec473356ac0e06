/*
 * Shows the in-game reference list of roles, rebuilt each time GameManager raises GameSeeded. Each
 * rebuild clears the old entries and hides the panel when role selection is Off. Otherwise it
 * drops banned roles in Custom mode, skips basic roles and lists the rest, with the first one
 * preselected. Clicking an entry shows its details and moves the single shared indicator under it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class RolesReference : MonoBehaviour
{
    [SerializeField]
    private RectTransform rolesLayout;
    [SerializeField]
    private GameObject rolesEntry;

    [SerializeField][Header("Selected Role")]
    private Text selectedRoleName;
    [SerializeField]
    private Text selectedRoleDescription;
    [SerializeField]
    private Image selectedRoleImage;
    [SerializeField]
    private GameObject selectedIndicatorPrefab;

    private PropertyTable selectedRole;
    private GameObject selectedIndicator;

    private void Awake()
    {
        // Without an assigned layout, the entries are placed under this object itself.
        if (rolesLayout == null)
        {
            rolesLayout = transform as RectTransform;
        }

        selectedIndicator = Instantiate(selectedIndicatorPrefab);

        GameManager.Singleton.GameSeeded += delegate()
        {
            // The indicator is pulled out of its old entry first so destroying that entry doesn't
            // destroy it too; when rolesLayout is this transform the indicator becomes one of its
            // children, hence the skip below.
            selectedIndicator.transform.SetParent(transform, false);

            foreach (Transform item in rolesLayout)
            {
                if (item == selectedIndicator.transform)
                {
                    continue;
                }
                Destroy(item.gameObject);
            }

            selectedRole = null;

            if (GameManager.Singleton.roleSelection == RoleSelection.Off)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }
        
            // A copy, so removing banned roles doesn't change GameManager's list.
            List<PropertyTable> allRoles = new List<PropertyTable>(GameManager.Singleton.RoleData);

            if (GameManager.Singleton.roleSelection == RoleSelection.Custom)
            {
                List<PropertyTable> bannedRoles = allRoles.Where(role => role["Banned"].AsBool).ToList();
                foreach (var bannedRole in bannedRoles)
                {
                    allRoles.Remove(bannedRole);
                }
            }

            foreach (var role in allRoles)
            {
                if (role["Basic"].AsBool)
                {
                    continue;
                }

                var newEntry = Instantiate(rolesEntry);
                newEntry.transform.SetParent(rolesLayout, false);
                newEntry.GetComponent<SetMenuButton>().SetItemData(role, SetMenuButton.ItemType.Role);
                var closureRoleData = role;
                // Captured per loop pass so each button selects its own role and entry.
                newEntry.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    SelectRole(closureRoleData);
                    selectedIndicator.transform.SetParent(newEntry.transform, false);
                });

                if (selectedRole == null)
                {
                    SelectRole(role);
                    selectedIndicator.transform.SetParent(newEntry.transform, false);
                }
            }
        };
    }

    public void SelectRole(PropertyTable role)
    {
        selectedRole = role;
        selectedRoleName.text = role["Name"].AsString;
        selectedRoleDescription.text = TextUtils.ReplacePlaceholders(selectedRole["Special"].AsString, false);
        var img = Resources.Load<Sprite>("StatusIcons/" + selectedRole.ID);
        if (img != null)
        {
            selectedRoleImage.sprite = img;
        }
    }
}
