/*
 * Fills the heading and info text from localized strings with placeholders replaced, shows the
 * event reference, and shows the roles reference unless role selection is Off.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartInfoScreen : Screen
{
    [SerializeField]
    private Text infoText;

    public override void Init()
    {
        base.Init();

        GameManager.Singleton.eventHeadingText.text = Localizer.Singleton.GetString("StartInfoTitle");

        infoText.text = Localizer.Singleton.GetString("StartInfoText");
        infoText.text = TextUtils.ReplacePlaceholders(infoText.text);

        GameManager.Singleton.eventReference.SetIn(true);
        GameManager.Singleton.rolesReference.SetIn(GameManager.Singleton.roleSelection != RoleSelection.Off);
    }
}
