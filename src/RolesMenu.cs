/*
 * Drives the role setup screen: Start lists each non-basic role from GameManager as a button,
 * selects the first one, and wires the Off, Balanced and Custom mode buttons. Clicking an entry
 * shows its name, description and icon and moves a single shared selection marker under it. Update
 * runs every frame to show the ban toggle only when Pack01 is bought and the mode is Custom, to
 * dim the preview of a disabled role, and to show the buy hint while the pack is missing. The ban
 * button flips the role's Banned flag, or opens the buy popup when the role isn't purchased.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RolesMenu : MonoBehaviour
{

    [SerializeField]
    private GameObject buyDescription;

    [SerializeField][Header("Roles")]
    private Text roleSelectionDescription;
    [SerializeField]
    private RectTransform rolesLayout;
    [SerializeField]
    private GameObject roleEntry;

    [SerializeField][Header("Selected Role")]
    private Text selectedRoleName;
    [SerializeField]
    private Text selectedRoleDescription;
    [SerializeField]
    private Image selectedRoleImage;
    [SerializeField]
    private float bannedRoleAlpha;
    [SerializeField]
    private GameObject banSelectedButton;

    private PropertyTable selectedRole;

    [SerializeField]
    private Material unselectedButtonMaterial;
    [SerializeField]
    private Material unselectedTextMaterial;
    [SerializeField]
    private Material selectedButtonMaterial;
    [SerializeField]
    private Material selectedTextMaterial;

    [SerializeField]
    private Button rolesOffButton;
    [SerializeField]
    private Button rolesBalancedButton;
    [SerializeField]
    private Button rolesCustomButton;
    [SerializeField]
    private GameObject selectionIndicatorPrefab;
    private GameObject selectionIndicator;

    private void Start()
    {
        // One marker instance is moved between entries by reparenting, rather than one being
        // created per entry.
        selectionIndicator = Instantiate(selectionIndicatorPrefab);

        var roles = GameManager.Singleton.RoleData;
        foreach (var role in roles)
        {
            if (role["Basic"].AsBool)
            {
                continue;
            }

            var newRoleEntry = Instantiate(roleEntry);
            newRoleEntry.transform.SetParent(rolesLayout, false);
            newRoleEntry.GetComponent<SetMenuButton>().SetItemData(role, SetMenuButton.ItemType.Role);
            // Each listener keeps the role and the entry from its own loop pass.
            var closureRoleData = role;
            newRoleEntry.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                SelectRole(closureRoleData);
                selectionIndicator.transform.SetParent(newRoleEntry.transform, false);
            });

            // Only the first non-basic role is preselected; later roles skip this because
            // selectedRole is set by then.
            if (selectedRole == null)
            {
                SelectRole(role);
                selectionIndicator.transform.SetParent(newRoleEntry.transform, false);
            }
        }

        // Forces the layout group to size the new entries now instead of at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rolesLayout);

        banSelectedButton.GetComponentInChildren<Button>().onClick.AddListener(ToggleSelectedRoleBan);

        // The screen starts in the mode GameManager already holds, and this call also sets the
        // button highlights.
        SetRoleSelectionMode(GameManager.Singleton.roleSelection);
        rolesOffButton.onClick.AddListener(() => { SetRoleSelectionMode(RoleSelection.Off); });
        rolesBalancedButton.onClick.AddListener(() => { SetRoleSelectionMode(RoleSelection.Balanced); });
        rolesCustomButton.onClick.AddListener(() => { SetRoleSelectionMode(RoleSelection.Custom); });
    }

    private void Update()
    {
        var hasPack = GameManager.Singleton.HasBoughtPack("Pack01");

        if (selectedRole != null)
        {
            if (hasPack && GameManager.Singleton.roleSelection == RoleSelection.Custom)
            {
                banSelectedButton.SetActive(true);
                // The label names the action: a banned role offers EventEnable, an allowed one
                // offers EventDisable.
                banSelectedButton.GetComponentInChildren<Text>().text =
                    selectedRole["Banned"].AsBool ? Localizer.Singleton.GetString("EventEnable") : Localizer.Singleton.GetString("EventDisable");
            }
            else
            {
                banSelectedButton.SetActive(false);
            }
            
            // Alpha is 1 when GameManager counts the role as enabled and bannedRoleAlpha
            // otherwise; the RGB values are kept.
            selectedRoleImage.color = new Color(
                selectedRoleImage.color.r,
                selectedRoleImage.color.g,
                selectedRoleImage.color.b,
                GameManager.Singleton.IsRoleEnabled(selectedRole) ? 1 : bannedRoleAlpha
            );
        }

        buyDescription.SetActive(!hasPack);
    }

    public void SelectRole(PropertyTable role)
    {
        selectedRole = role;
        selectedRoleName.text = role["Name"].AsString;
        selectedRoleDescription.text = TextUtils.ReplacePlaceholders(selectedRole["Special"].AsString, false);
        // The icon is looked up by role ID; if none is found, the previous sprite stays.
        var img = Resources.Load<Sprite>("StatusIcons/" + selectedRole.ID);
        if (img != null)
        {
            selectedRoleImage.sprite = img;
        }
    }

    public void ToggleSelectedRoleBan()
    {
        if (selectedRole == null) 
        {
            return;
        }
        
        // Unpurchased roles can't be toggled; the pull tab is opened and the buy popup shown
        // instead.
        if (GameManager.Singleton.HasPurchasedRole(selectedRole))
        {
            selectedRole["Banned"].AsBool = !selectedRole["Banned"].AsBool;
        }
        else
        {
            GetComponentInChildren<PullTab>().SetUpState(true);
            GameManager.Singleton.OpenBuyPopup();
        }
    }

    public void SetRoleSelectionMode(RoleSelection newMode)
    {
        GameManager.Singleton.SetRoleSelectionMode(newMode);

        // All three buttons are reset first so that only the chosen one ends up highlighted.
        SetButtonSelection(rolesOffButton, false);
        SetButtonSelection(rolesBalancedButton, false);
        SetButtonSelection(rolesCustomButton, false);

        Button buttonSelected = null;
        string selectedDescription = string.Empty;

        switch (newMode)
        {
            case RoleSelection.Off:
                buttonSelected = rolesOffButton;
                selectedDescription = "RoleSelectionOff";
                break;
            case RoleSelection.Balanced:
                buttonSelected = rolesBalancedButton;
                selectedDescription = "RoleSelectionBalanced";
                break;
            case RoleSelection.Custom:
                buttonSelected = rolesCustomButton;
                selectedDescription = "RoleSelectionCustom";
                break;
        }

        SetButtonSelection(buttonSelected, true);
        roleSelectionDescription.text = Localizer.Singleton.GetString(selectedDescription);
    }

    private void SetButtonSelection(Button button, bool selected)
    {
        // GetComponentInChildren takes the first Image and Text found, including ones on the
        // button itself.
        button.GetComponentInChildren<Image>().material = selected ? selectedButtonMaterial : unselectedButtonMaterial;
        button.GetComponentInChildren<Text>().material = selected ? selectedTextMaterial : unselectedTextMaterial;
    }
}
