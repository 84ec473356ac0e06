/*
 * Shows the active player their role. Blue players see the human panel. Other players see a list
 * of the players who appear Red to them, plus a note comparing that list with the expected number
 * of other Reds. Role name, special text and instructions come from the role data, and fixed
 * layout positions depend on whether a Special exists and whether one other Red is expected.
 * Continue goes to the guard screen while PopNewActivePlayer yields another player, and otherwise
 * to the event start screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoleScreen : Screen
{
    public GameObject roleGuardScreen;
    public GameObject eventStartScreen;

    public GameObject humanUI;
    public GameObject infectedUI;

    public RectTransform infectedList;
    public GameObject infectedPlayerPrefab;
    public Text otherInfectedText;

    public Text[] instructionTexts;
    public Text[] roleTexts;

    public RectTransform redAgencyInfo;
    public RectTransform blueAgencyInfo;
    public RectTransform otherRedsInfo;
    public RectTransform otherRedsBlock;
    public RectTransform redImage;
    public RectTransform blueImage;

    /// <summary>
    /// Set when exactly two Reds exist and cleared if more names were listed; it selects the
    /// tighter layouts below.
    /// </summary>
    private bool onlyOneOnTheList;
    private bool tripleAgent;

    public override void Init()
    {
        Player player = GameManager.Singleton.activePlayer;

        bool isHuman = player.playerFaction == Faction.Blue;

        humanUI.SetActive(isHuman);
        infectedUI.SetActive(!isHuman);

        if(!isHuman)
        {
            Player[] players = GameManager.Singleton.GetRandomizedPlayerList();

            int numberOnList = 0;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] == player) continue;

                // A player appears Red when they are Red without FakeBlue, or when they have
                // FakeRed whatever their faction.
                if ((players[i].playerFaction == Faction.Red && !players[i].HasStatusEffect("FakeBlue")) || players[i].HasStatusEffect("FakeRed"))
                {
                    GameObject listItem = Instantiate(infectedPlayerPrefab);

                    listItem.GetComponentInChildren<Text>().text = players[i].playerName;

                    listItem.transform.SetParent(infectedList);
                    listItem.transform.localScale = Vector3.one;

                    numberOnList++;

                    // Stops after the first matching player, so at most one name is listed.
                    if (GameManager.Singleton.imperfectVirusInformation)
                        break;
                }
            }

            // Two Reds means one other and three means two others; other counts leave the prefab
            // text in place and only append to it.
            int redCount = GameManager.Singleton.GetRedCount();
            if (redCount == 2)
            {
                otherInfectedText.text = Localizer.Singleton.GetString("RoleScreenRedCount1");
                onlyOneOnTheList = true;
            }
            else if (redCount == 3)
            {
                otherInfectedText.text = Localizer.Singleton.GetString("RoleScreenRedCount2");
            }

            // Compared with redCount - 1, the number of other Reds: with three Reds and one name
            // listed, the Fewer note is added.
            if (numberOnList == 0)
            {
                otherInfectedText.text += "\n" + Localizer.Singleton.GetString("RoleScreenEmpty");
            }
            else if(numberOnList > redCount - 1)
            {
                otherInfectedText.text += "\n" + Localizer.Singleton.GetString("RoleScreenMore");
                if (onlyOneOnTheList)
                { 
                    onlyOneOnTheList = false;
                }
            }
            else if(numberOnList < redCount - 1)
            {
                otherInfectedText.text += "\n" + Localizer.Singleton.GetString("RoleScreenFewer");
            }
        }

        PropertyTable roleData = GameManager.Singleton.GetActivePlayerRoleData();

        // Runs once per role text, so the same layout values are assigned on every pass.
        for (int i = 0; i < roleTexts.Length; i++)
        {
            if (roleData.Contains("Special"))
            {
                roleTexts[i].text = roleData["Name"].AsString + ":\n" + roleData["Special"].AsString;

                if (onlyOneOnTheList)
                {
                    redAgencyInfo.anchoredPosition = new Vector2(0f, -75f);
                    otherRedsInfo.anchoredPosition = new Vector2(0f, -786f);
                    otherRedsBlock.anchoredPosition = new Vector2(0f, -211f);
                    redImage.anchoredPosition = new Vector2(0f, 720.5f);
                }
            }
            else
            {
                // Without a Special, the role text's parent is hidden and the remaining blocks are
                // moved into an alternate layout.
                roleTexts[i].transform.parent.gameObject.SetActive(false);
                redAgencyInfo.anchoredPosition = new Vector2(0f, -156);
                otherRedsInfo.anchoredPosition = new Vector2(0f, -686f);
                otherRedsBlock.anchoredPosition = new Vector2(0f, -84f);
                blueAgencyInfo.anchoredPosition = new Vector2(0f, -22);
                blueImage.anchoredPosition = new Vector2(0f, 560f);
                redImage.anchoredPosition = new Vector2(0f, 720.5f);
                redImage.sizeDelta = new Vector2(500, 500);
                if (onlyOneOnTheList)
                {
                    redAgencyInfo.anchoredPosition = new Vector2(0f, -190);
                    otherRedsInfo.anchoredPosition = new Vector2(0f, -769f);
                    otherRedsBlock.anchoredPosition = new Vector2(0f, -161f);
                    redImage.anchoredPosition = new Vector2(0f, 735.7f);
                    redImage.sizeDelta = new Vector2(500, 500);
                }
            }
        }

        if (roleData.Contains("Instructions"))
        {
            for (int i = 0; i < instructionTexts.Length; i++)
            {
                instructionTexts[i].text = roleData["Instructions"].AsString;
            }
        }

        base.Init();
    }

    public override void Continue()
    {
        // Moves on to the next player's guard screen while another player remains to be shown a
        // role.
        if (GameManager.Singleton.PopNewActivePlayer())
            nextScreen = roleGuardScreen;
        else
            nextScreen = eventStartScreen;

        base.Continue();
    }
}
