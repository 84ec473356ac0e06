/*
 * Plays a timed reveal after a vote. First the voted-out player's starting faction is shown, then
 * each of their faction-flipping statuses appears and may toggle the faction. Then the winning
 * faction is announced, followed by banners giving every win-condition status with its player's
 * won or lost result, and finally the continue banner. Init sorts the players' statuses into two
 * lists, and Update walks a state machine driven by one timer. When nobody was killed, it jumps
 * straight to the winner reveal using the tie delays.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class PlayerResultScreen : Screen
{
    [SerializeField]
    private Animator factionLogo;
    [SerializeField]
    private GameObject playerStatusBanner;
    [SerializeField]
    private GameObject inBetweenBanner;
    [SerializeField]
    private GameObject winnerBanner;
    [SerializeField]
    private GameObject otherPlayerStatusBanner;
    [SerializeField]
    private RectTransform otherStatusHolder;
    [SerializeField]
    private Text activePlayerName;

    /// <summary>
    /// Multiplied by Time.deltaTime as the Lerp factor when scrolling the holder, so a higher value
    /// closes the gap faster.
    /// </summary>
    [SerializeField]
    private float otherStatusHolderSnap;

    [SerializeField]
    private UITransition continueBanner;

    /// <summary>
    /// Each delay counts from the previous step, because the timer is reduced by the delay just
    /// waited rather than reset to zero.
    /// </summary>
    [Header("Timing")]
    [SerializeField]
    private float startFlippingDelay;
    [SerializeField]
    private float activePlayerRevealDelay;
    [SerializeField]
    private float activePlayerPreStatusDelay;
    [SerializeField]
    private float activePlayerStatusRevealDelay;
    [SerializeField]
    private float otherPlayerStatusRevealDelay;
    [SerializeField]
    private float shrinkDelay;
    [SerializeField]
    private float winningFactionRevealDelay;
    [SerializeField]
    private float endDelay;
    [SerializeField]
    private float addedDelayPerStatus;
    [SerializeField]
    private float tieRevealDelay;
    [SerializeField]
    private float tieShrinkDelay;

    /// <summary>
    /// Collects Time.deltaTime, and each transition subtracts the delay it waited for, so overshoot
    /// carries forward: with startFlippingDelay 1 and timer 1.1, the next step starts at 0.1.
    /// </summary>
    float timer;

    [Header("StatusBannerPositioning")]
    [SerializeField]
    private float topOffset;
    [SerializeField]
    private float spacing;

    PropertyTable[] allStatusData;

    /// <summary>
    /// The killed player's statuses that have a FlipFaction key, revealed in the order they were
    /// found.
    /// </summary>
    List<PropertyTable> activeStatusData = new List<PropertyTable>();
    /// <summary>
    /// Every status with a WinCondition key, paired with its owner; this includes the killed
    /// player's statuses that lack FlipFaction.
    /// </summary>
    List<PlayerStatusData> otherStatusData = new List<PlayerStatusData>();

    struct PlayerStatusData
    {
        public Player player;
        public PropertyTable statusData;

        public PlayerStatusData(Player player, PropertyTable statusData)
        {
            this.player = player;
            this.statusData = statusData;
        }
    }

    /// <summary>
    /// Shared index, first into activeStatusData and then into otherStatusData; it is reset to 0
    /// whenever a list is finished.
    /// </summary>
    int currentStatus = 0;

    enum State
    {
        Initial, ActivePlayerFaction, ActivePlayerPreStatus, ActivePlayerStatus, WinnerReveal, OtherPlayers, EndDelay, End
    }

    State currentState;

    /// <summary>
    /// Faction the logo shows; it starts from the killed player's initial faction and is toggled by
    /// each flipping status.
    /// </summary>
    bool isRed;

    Player killedPlayer;

    /// <summary>
    /// Sibling index for the next banner. It is incremented per banner so banners stack in the
    /// order they were created.
    /// </summary>
    [SerializeField]
    private int statusBannerChildIndex;

    public override void Init()
    {
        // May be null when the vote killed nobody, and activePlayer is set to that same value.
        killedPlayer = GameManager.Singleton.voteKilledPlayer;

        GameManager.Singleton.activePlayer = killedPlayer;

        factionLogo.SetBool("PlayerKilled", killedPlayer != null);

        if(killedPlayer != null)
        {
            activePlayerName.text = killedPlayer.playerName;
            // Uses the initial faction so that the flips caused by the statuses are replayed on
            // top of it.
            isRed = GameManager.Singleton.activePlayer.playerInitialFaction == Faction.Red;
        }
        else
        {
            activePlayerName.text = Localizer.Singleton.GetString("NoPlayerKilled");
        }

        factionLogo.SetBool("In", true);

        Player[] players = GameManager.Singleton.GetPlayers();

        allStatusData = GameManager.Singleton.StatusData;

        // A tag with no matching ID is skipped. A killed player's status carrying FlipFaction goes
        // only to the active list, even if it also has WinCondition. A repeated tag adds a
        // repeated entry.
        foreach (Player player in players)
        {
            string[] playerStatus = player.StatusEffects;

            foreach (string statusTag in playerStatus)
            {
                PropertyTable status = allStatusData.FirstOrDefault(propertyTable => propertyTable.ID == statusTag);

                if (status == null)
                    continue;

                if (player == killedPlayer && status.Contains("FlipFaction"))
                {
                    activeStatusData.Add(status);
                }
                else if(status.Contains("WinCondition"))
                {
                    otherStatusData.Add(new PlayerStatusData(player, status));
                }
            }
        }

        base.Init();

        // Kept hidden until the EndDelay step shows it.
        continueBanner.SetIn(false);
    }

    public override void Update()
    {
        base.Update();

        timer += Time.deltaTime;

        // The checks below run in sequence within one frame, so if the leftover timer already
        // covers the next delay, several states advance in the same frame.
        if (currentState == State.Initial && timer >= startFlippingDelay)
        {
            if(killedPlayer != null)
            {
                factionLogo.SetBool("IsRed", isRed);

                factionLogo.SetTrigger("StartFlipping");

                currentState = State.ActivePlayerFaction;

                NewStatusBanner(Localizer.Singleton.GetString("WorkedFor"), true);
            }
            else
            {
                // No killed player, so there is no faction flip; the fixed reveal delay is
                // replaced by the tie delay for the rest of this screen.
                currentState = State.WinnerReveal;

                winningFactionRevealDelay = tieRevealDelay;

                GameManager.Singleton.DoAfter(() =>
                {
                    factionLogo.SetTrigger("Shrink");
                },
                tieShrinkDelay);
            }

            timer -= startFlippingDelay;
        }

        if(currentState == State.ActivePlayerFaction && timer >= activePlayerRevealDelay)
        {
            timer -= activePlayerRevealDelay;

            // Without flipping statuses, the logo shrinks after shrinkDelay and the winner is
            // revealed next.
            if (activeStatusData != null && activeStatusData.Count > 0)
            {
                currentState = State.ActivePlayerPreStatus;
            }
            else
            {
                currentState = State.WinnerReveal;

                GameManager.Singleton.DoAfter(() =>
                {
                    factionLogo.SetTrigger("Shrink");
                },
                shrinkDelay);
            }
        }

        // PreStatus and Status alternate once per flipping status: with two statuses the order is
        // PreStatus, Status 0, PreStatus, Status 1, then WinnerReveal.
        if (currentState == State.ActivePlayerPreStatus && timer >= activePlayerPreStatusDelay)
        {
            NewStatusBanner(Localizer.Singleton.GetString("KilledStatusChange"), true);

            timer -= activePlayerPreStatusDelay;

            currentState = State.ActivePlayerStatus;
        }

        if (currentState == State.ActivePlayerStatus && timer >= activePlayerStatusRevealDelay)
        {
            NewStatusBanner(activeStatusData[currentStatus]["Name"].AsString.ToUpper());

            // A status whose FlipFaction is false still gets a banner but leaves the faction
            // unchanged.
            if (activeStatusData[currentStatus]["FlipFaction"].AsBool)
            {
                isRed = !isRed;

                factionLogo.SetBool("IsRed", isRed);
            }

            timer -= activePlayerStatusRevealDelay;

            currentStatus++;

            if (currentStatus >= activeStatusData.Count)
            {
                currentStatus = 0;

                currentState = State.WinnerReveal;

                GameManager.Singleton.DoAfter(() =>
                {
                    factionLogo.SetTrigger("Shrink");
                },
                shrinkDelay);
            }
            else
            {
                currentState = State.ActivePlayerPreStatus;
            }
        }

        if (currentState == State.WinnerReveal && timer >= winningFactionRevealDelay)
        {
            GameObject bannerObject = Instantiate(winnerBanner);
            bannerObject.transform.SetParent(transform, false);
            bannerObject.transform.localScale = Vector3.one;

            // Decided by the killed player's current playerFaction and not by isRed: a Red kill
            // means Blue wins, and any other case, including no kill, means Red wins.
            string winningFactionString = killedPlayer != null && killedPlayer.playerFaction == Faction.Red ? "BlueWins" : "RedWins";

            bannerObject.GetComponentInChildren<Text>().text = Localizer.Singleton.GetString(winningFactionString);

            timer -= winningFactionRevealDelay;

            // Skips straight to the end delay when there are no win-condition statuses to list.
            currentState = otherStatusData.Count > 0 ? State.OtherPlayers : State.EndDelay;
        }

        if(currentState == State.OtherPlayers && timer >= otherPlayerStatusRevealDelay)
        {
            Player player = otherStatusData[currentStatus].player;
            PropertyTable status = otherStatusData[currentStatus].statusData;

            GameObject bannerObject = Instantiate(otherPlayerStatusBanner.gameObject);
            bannerObject.transform.SetParent(otherStatusHolder, false);

            // Assigned per banner, before this banner's win condition text and result are built.
            GameManager.Singleton.targetPlayer = player.GetStatusTarget(status.ID);

            StatusBanner banner = bannerObject.GetComponent<StatusBanner>();

            banner.playerName.text = player.playerName.ToUpper();
            banner.winCondition.text = TextUtils.ReplacePlaceholders(status["WinCondition"].AsString);

            // Gives the key PlayerWon or PlayerLost.
            string resultString = "Player" + (player.HasWon() ? "Won" : "Lost");

            banner.resultText.text = Localizer.Singleton.GetString(resultString); 

            timer -= otherPlayerStatusRevealDelay;

            currentStatus++;

            if(currentStatus >= otherStatusData.Count)
            {
                currentStatus = 0;

                currentState = State.EndDelay;
            }
        }

        if(currentState == State.EndDelay && timer >= endDelay)
        {
            // The finger button is only enabled here; base Update then shows it because
            // CanContinue returns true.
            hasFingerButton = true;

            continueBanner.SetIn(true);

            currentState = State.End;
        }

        // Example: holder 900 high in a 600-high parent gives targetY 300, and with snap 10 at
        // 0.016 s per frame each frame moves 16% of the remaining gap; a shorter holder targets 0.
        if(currentState != State.End)
        {
            RectTransform parent = otherStatusHolder.transform.parent as RectTransform;

            float parentSize = parent.sizeDelta.y;
            float totalSize = otherStatusHolder.sizeDelta.y;

            float targetY = Mathf.Max(totalSize - parentSize, 0f);

            Vector2 target = new Vector2 { x = otherStatusHolder.anchoredPosition.x, y = targetY };

            otherStatusHolder.anchoredPosition = Vector2.Lerp(otherStatusHolder.anchoredPosition, target, Time.deltaTime * otherStatusHolderSnap);
        }
    }

    void NewStatusBanner(string text, bool isInBetween = false)
    {
        // isInBetween chooses the connecting-phrase prefab instead of the status-name prefab.
        GameObject bannerObject = Instantiate(isInBetween ? inBetweenBanner : playerStatusBanner);

        bannerObject.transform.SetParent(transform, false);

        bannerObject.transform.SetSiblingIndex(statusBannerChildIndex++);

        bannerObject.transform.localScale = Vector3.one;

        // The integer Random.Range excludes its maximum, so the tilt is a whole number of degrees
        // from -4 to 3.
        bannerObject.transform.Rotate(new Vector3(0, 0, Random.Range(-4, 4)));

        bannerObject.GetComponentInChildren<Text>().text = text;
    }

    public override void Continue()
    {
        // Hides the logo before base.Continue opens the next screen.
        factionLogo.SetBool("In", false);

        base.Continue();
    }
}
