/*
 * Loads the game's tables in Awake and then runs each round. StartGame checks the names and saves
 * the setup, then SeedGame deals sides, roles and events, rebuilds the overview list and makes the
 * first seat active. OpenScreen only queues a screen, and Update swaps it in on the next frame,
 * runs its Init and fires PostScreenInit. PopNewActivePlayer walks the seats, VoteForPlayer
 * gathers votes under voting power and silences, and CountVotes settles voteKilledPlayer, all
 * through the static Singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the game's data and the current round: players, sides, roles, events, votes and the
/// screen that is shown.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared, so it is null until this object wakes and then points at the
    /// last instance that woke.
    /// </summary>
    public static GameManager Singleton;

    /// <summary>
    /// One ballot; a null fromPlayer is a vote tied to no seat, which skips the silence and repeat
    /// checks and counts with power 1.
    /// </summary>
    public class Vote
    {
        public Player fromPlayer;
        public Player forPlayer;
    }

    [Header("Overlays")]
    public UITransition fingerButton;
    public UITransition playerTag;
    public UITransition eventHeading;
    public UITransition overviewMenu;
    public UITransition hideScreenLabel;
    public UITransition shareLabel;
    public UITransition eventReference;
    public UITransition rolesReference;
    public Text eventHeadingText;

    [Header("Sound")]
    public AudioSource audioPlayer;
    public AudioClip tabSound;

    [Header("Sprites")]
    public Sprite humanDnaSprite;
    public Sprite virusDnaSprite;

    [Header("Screens")]
    [SerializeField]
    private Transform screenParent;
    [SerializeField]
    private GameObject startScreen;
    [SerializeField]
    private GameObject startInfoScreen;
    /// <summary>
    /// GetEventScreen picks from these by prefab name, so each prefab must be named exactly as the
    /// event ID it shows.
    /// </summary>
    [SerializeField]
    private GameObject[] eventScreens;
    public GameObject eventWaitingScreen;

    [Header("Popups")]
    [SerializeField]
    private PullTab buyPopupTab;
    [SerializeField]
    private PullTab reviewPopupTab;
    [SerializeField]
    private GameObject inputBlocker;

    [Header("Overview")]
    [SerializeField]
    private RectTransform overviewList;
    [SerializeField]
    private GameObject playerEventEntry;

    public bool imperfectVirusInformation;

    public PropertyTable[] EventData { get; private set; }
    public PropertyTable[] RoleData { get; private set; }
    public PropertyTable[] StatusData { get; private set; }
    public List<PropertyTable> eventSetData;
    /// <summary>
    /// Set ID to its event IDs, split on commas without trimming, so a space around a comma becomes
    /// part of an ID and HasPurchasedEvent's Contains won't match it.
    /// </summary>
    public Dictionary<string, List<string>> eventSets;
    /// <summary>
    /// IDs of the sets flagged Premium; only events in these packs need a purchase.
    /// </summary>
    public string[] PremiumPacks { get; private set; }
    public List<PropertyTable> EventDeck { get; private set; }

    /// <summary>
    /// GameSeeded and then GameStarted are both raised at the end of SeedGame; StartScreenOpened
    /// fires whenever the start screen is instantiated, PostScreenInit after every screen's Init.
    /// </summary>
    public event Action GameSeeded;
    public event Action GameStarted;
    public event Action StartScreenOpened;
    public event Action PostScreenInit;

    public Player activePlayer;
    public Player targetPlayer;
    public Player targetPlayer2;
    public Player hunterTarget;
    public Player voteKilledPlayer;

    public RoleSelection roleSelection;

    public List<Vote> Votes = new List<Vote>();

    private Player[] players = new Player[0];
    private int activePlayerIndex;
    private Dictionary<Player, PropertyTable> playerRoles = new Dictionary<Player, PropertyTable>();
    /// <summary>
    /// A player with no entry votes with power 1; see GetVotingPower.
    /// </summary>
    private Dictionary<Player, int> votingPower = new Dictionary<Player, int>();
    private HashSet<Player> silencedPlayers = new HashSet<Player>();
    private HashSet<string> boughtPacks = new HashSet<string>();

    private GameObject requestedScreen;
    private GameObject currentScreen;
    /// <summary>
    /// An absolute Time.time at which the screen's limit runs out, not a duration.
    /// </summary>
    private float screenTimeEnd;

    void Awake()
    {
        Singleton = this;

        EventData = PropertyTable.Load(Resources.Load<TextAsset>("Events").text);
        RoleData = PropertyTable.Load(Resources.Load<TextAsset>("Roles").text);
        StatusData = PropertyTable.Load(Resources.Load<TextAsset>("Statuses").text);
        eventSetData = PropertyTable.Load(Resources.Load<TextAsset>("EventSets").text).ToList();
        // ToDictionary throws ArgumentException if two sets share an ID, which stops Awake before
        // EventDeck and the bans are set.
        eventSets = eventSetData.ToDictionary(set => set.ID, set => set["Events"].AsString.Split(',').ToList());
        PremiumPacks = eventSetData.Where(set => set["Premium"].AsBool).Select(set => set.ID).ToArray();
        EventDeck = new List<PropertyTable>();

        // SaveData wakes first in the scene, so the saved bans and role mode are applied here.
        SavedConfig config = SaveData.Singleton.config;
        // The flags go onto the loaded tables themselves, so IsEventEnabled and IsRoleEnabled see
        // them; StartGame writes the current flags back to the config.
        foreach (PropertyTable table in EventData.Where(e => config.bannedEvents.Contains(e.ID)))
            table["Banned"].AsBool = true;
        foreach (PropertyTable table in RoleData.Where(r => config.bannedRoles.Contains(r.ID)))
            table["Banned"].AsBool = true;
        // Kept as an int in the config and cast back; SetRoleSelectionMode and StartGame store it.
        roleSelection = (RoleSelection)config.roleSelection;
    }

    void Start()
    {
        SaveData.Singleton.stats.timesLaunched++;
        SaveData.Singleton.SaveStats();

        OpenScreen(startScreen);
    }

    /// <summary>
    /// A requested screen opens here, a frame after Continue sent the old screen's transitions out.
    /// </summary>
    void Update()
    {
        if (requestedScreen == null)
            return;

        GameObject prefab = requestedScreen;
        // Cleared before Init runs below, so a screen that calls OpenScreen from its Init keeps
        // that request for the next frame instead of having it wiped.
        requestedScreen = null;

        if (currentScreen != null)
        {
            // Deactivated first, so the old screen's Update can't request a screen again this frame.
            currentScreen.SetActive(false);
            // Destroy takes effect at the end of the frame, so the old object exists beside the
            // new one until then.
            Destroy(currentScreen);
        }

        currentScreen = Instantiate(prefab, screenParent);
        currentScreen.name = prefab.name;

        if (prefab == startScreen)
            OnStartScreenOpened();

        // Every screen prefab needs a Screen component; without one GetComponent returns null,
        // this line throws and PostScreenInit is not raised.
        currentScreen.GetComponent<Screen>().Init();

        if (PostScreenInit != null)
            PostScreenInit();
    }

    private void OnStartScreenOpened()
    {
        if (StartScreenOpened != null)
            StartScreenOpened();

        eventReference.SetIn(false);
        rolesReference.SetIn(false);

        SavedStats stats = SaveData.Singleton.stats;
        // The popup shows only when it hasn't been dismissed and CountVotes has counted at least
        // REVIEW_GAME_INTERVAL games since it last showed; storing gamesPlayed below restarts that
        // count.
        if (!stats.reviewDismissed && stats.gamesPlayed - stats.lastReviewScreenGameCount >= Globals.REVIEW_GAME_INTERVAL)
        {
            stats.lastReviewScreenGameCount = stats.gamesPlayed;
            SaveData.Singleton.SaveStats();
            reviewPopupTab.SetUpState(false);
        }
    }

    public void OpenScreen(GameObject screenPrefab)
    {
        // Takes effect in the next Update; only the last prefab requested before then opens.
        requestedScreen = screenPrefab;
    }

    public GameObject GetEventScreen(string eventID)
    {
        // First throws InvalidOperationException when no prefab has that name.
        return eventScreens.First(screen => screen.name == eventID);
    }

    /// <summary>
    /// Called by the finger button: continues the current screen once it allows it.
    /// </summary>
    public void ContinueScreen()
    {
        Screen screen = currentScreen != null ? currentScreen.GetComponent<Screen>() : null;

        // The continued flag keeps repeated finger presses from continuing one screen twice, and
        // nothing happens before the first screen exists.
        if (screen != null && !screen.continued && screen.CanContinue())
            screen.Continue();
    }

    public void SetScreenTimeLimit(float seconds)
    {
        // Stored as an end time so GetChargeTime can count down: 10 seconds set at Time.time 3
        // gives 13, and at Time.time 8 the charge left is 5.
        screenTimeEnd = Time.time + seconds;
    }

    public float GetChargeTime()
    {
        return Mathf.Max(screenTimeEnd - Time.time, 0f);
    }

    public void DoAfter(Action action, float seconds)
    {
        // The coroutine belongs to this manager, so it stops and the action never runs if this
        // object is disabled or destroyed first; the wait uses scaled time.
        StartCoroutine(DoAfterRoutine(action, seconds));
    }

    private IEnumerator DoAfterRoutine(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// Starts a round with the given names, or returns false and changes nothing when the count is
    /// out of range, the pack for a large table is not bought or no public event is enabled (hidden
    /// ones are capped below the table's size and go to one player each, so someone would get none).
    /// </summary>
    public bool StartGame(string[] names)
    {
        // Blank entries are dropped and the rest trimmed, e.g. " Ann ", "" and "Bo" become "Ann"
        // and "Bo"; repeated names stay as separate players.
        string[] playerNames = names.Where(name => !string.IsNullOrWhiteSpace(name)).Select(name => name.Trim()).ToArray();

        // && binds tighter than ||, so the pack check applies only above FREE_MAX_PLAYERS; nothing
        // is built or saved before this returns false.
        if (playerNames.Length < Globals.MIN_PLAYERS || playerNames.Length > Globals.MAX_PLAYERS ||
            playerNames.Length > Globals.FREE_MAX_PLAYERS && !HasBoughtPack("Pack01") ||
            !EventData.Any(e => IsEventEnabled(e) && !e["Hidden"].AsBool))
        {
            return false;
        }

        players = playerNames.Select(name => new Player(name)).ToArray();
        foreach (Player player in players)
            player.Init();

        SavedConfig config = SaveData.Singleton.config;
        // The setup is saved only when a game actually starts, bans toggled since Awake included.
        config.lastPlayerList = playerNames;
        config.bannedEvents = EventData.Where(e => e["Banned"].AsBool).Select(e => e.ID).ToArray();
        config.bannedRoles = RoleData.Where(r => r["Banned"].AsBool).Select(r => r.ID).ToArray();
        config.roleSelection = (int)roleSelection;
        SaveData.Singleton.SaveConfig();

        SaveData.Singleton.stats.gamesStarted++;
        SaveData.Singleton.SaveStats();

        SeedGame();

        OpenScreen(startInfoScreen);
        return true;
    }

    private void SeedGame()
    {
        // A third of the table, rounded up, is Red.
        int redCount = (players.Length + 2) / 3;
        // Sides go down a shuffled copy, so the Red seats are random while players keeps its
        // seating order; e.g. 7 players give (7 + 2) / 3 = 3 Red and 4 Blue.
        Player[] shuffled = GetRandomizedPlayerList();
        for (int i = 0; i < shuffled.Length; i++)
            shuffled[i].SetFaction(i < redCount ? Faction.Red : Faction.Blue);

        AssignRoles();
        DealEvents();

        // Votes, powers, silences and targets from the previous round are cleared so they don't
        // carry into the new one.
        Votes.Clear();
        votingPower.Clear();
        silencedPlayers.Clear();
        targetPlayer = null;
        targetPlayer2 = null;
        hunterTarget = null;
        voteKilledPlayer = null;

        activePlayerIndex = 0;
        activePlayer = players[0];

        // Destroyed as EventReference clears its list, and detached so the new entries number from 1.
        foreach (Transform entry in overviewList)
            Destroy(entry.gameObject);
        overviewList.DetachChildren();
        foreach (Player player in players)
        {
            GameObject entry = Instantiate(playerEventEntry, overviewList);
            entry.GetComponent<PlayerEventEntry>().SetPlayer(player);
        }

        if (GameSeeded != null)
            GameSeeded();
        if (GameStarted != null)
            GameStarted();
    }

    /// <summary>
    /// Everyone gets the basic role of their side; unless roles are off, one player of each side
    /// gets a random enabled special role of that side.
    /// </summary>
    private void AssignRoles()
    {
        playerRoles = new Dictionary<Player, PropertyTable>();
        foreach (Player player in players)
        {
            // The role's Faction text must read exactly Blue or Red; First throws
            // InvalidOperationException if a side has no basic role.
            playerRoles[player] = RoleData.First(role =>
                role["Basic"].AsBool && role["Faction"].AsString == player.playerFaction.ToString());
        }

        if (roleSelection != RoleSelection.Off)
        {
            foreach (Faction faction in new[] { Faction.Blue, Faction.Red })
            {
                PropertyTable[] specialRoles = RoleData.Where(role => !role["Basic"].AsBool &&
                    role["Faction"].AsString == faction.ToString() && IsRoleEnabled(role)).ToArray();
                Player[] side = players.Where(player => player.playerFaction == faction).ToArray();

                // Range with ints excludes its upper bound, so both picks stay in range; a side
                // with no enabled special role keeps only basic roles.
                if (specialRoles.Length > 0 && side.Length > 0)
                    playerRoles[side[UnityEngine.Random.Range(0, side.Length)]] = specialRoles[UnityEngine.Random.Range(0, specialRoles.Length)];
            }
        }

        foreach (Player player in players)
        {
            Roles.RoleDelegate behavior;
            // Behaviors run only once every role is set, and only for role IDs that have an entry
            // in Roles.roleBehaviors.
            if (Roles.roleBehaviors.TryGetValue(playerRoles[player].ID, out behavior))
                behavior(player);
        }
    }

    /// <summary>
    /// Builds the deck from the enabled events, at most one per player and a capped number of
    /// hidden ones, then deals it out in random order; when it runs short only its public events go
    /// round again, so each hidden event goes to one player at most.
    /// </summary>
    private void DealEvents()
    {
        // The cap rounds down: were the factor 0.3, 7 players would give FloorToInt(2.1) = 2
        // hidden events.
        int maxHidden = Mathf.FloorToInt(Globals.MAX_HIDDEN_COUNT * players.Length);
        int hiddenCount = 0;

        EventDeck = new List<PropertyTable>();
        // Shuffling first makes the choice of which enabled events fill the deck random, not just
        // the order of the deal.
        foreach (PropertyTable eventData in Shuffle(EventData.Where(IsEventEnabled)))
        {
            if (EventDeck.Count >= players.Length)
                break;

            if (eventData["Hidden"].AsBool)
            {
                // Hidden events past the cap are passed over, while later public ones can still
                // fill the deck.
                if (hiddenCount >= maxHidden)
                    continue;
                hiddenCount++;
            }

            EventDeck.Add(eventData);
        }

        PropertyTable[] publicEvents = EventDeck.Where(e => !e["Hidden"].AsBool).ToArray();
        // One cursor is shared by all players: it walks the deck once and then cycles the public
        // events, e.g. deck A, H, B with public A, B gives A, H, B, A, B, A.
        int next = 0;
        foreach (Player player in GetRandomizedPlayerList())
        {
            // The cursor moves on even when CanGetEvent refuses, so a refused event is skipped for
            // everyone after, unless it is public and comes round again; after EventDeck.Count
            // refusals the player gets no event this deal.
            for (int tries = 0; tries < EventDeck.Count; tries++)
            {
                PropertyTable eventData = next < EventDeck.Count ? EventDeck[next] : publicEvents[(next - EventDeck.Count) % publicEvents.Length];
                next++;
                if (player.CanGetEvent(eventData))
                {
                    player.GiveEvent(eventData);
                    break;
                }
            }
        }
    }

    private static T[] Shuffle<T>(IEnumerable<T> items)
    {
        // ToArray copies, so the caller's collection keeps its order; the loop is a Fisher-Yates
        // shuffle, swapping each slot from the end with a random one at or below it.
        T[] shuffled = items.ToArray();
        for (int i = shuffled.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = swap;
        }
        return shuffled;
    }

    public Player[] GetPlayers()
    {
        // Returns the live array, not a copy, so changing its slots changes the table for the
        // whole game.
        return players;
    }

    public Player[] GetRandomizedPlayerList()
    {
        return Shuffle(players);
    }

    /// <summary>
    /// Moves to the next player in seating order; after the last one it goes back to the first
    /// and returns false.
    /// </summary>
    public bool PopNewActivePlayer()
    {
        activePlayerIndex++;
        if (activePlayerIndex >= players.Length)
        {
            activePlayerIndex = 0;
            activePlayer = players[0];
            return false;
        }

        activePlayer = players[activePlayerIndex];
        return true;
    }

    public PropertyTable GetActivePlayerEventData()
    {
        return activePlayer.GetLastEvent();
    }

    public PropertyTable GetActivePlayerRoleData()
    {
        // Throws KeyNotFoundException before AssignRoles has filled the dictionary.
        return playerRoles[activePlayer];
    }

    public PropertyTable GetEventData(string id)
    {
        // Both lookups return null for an unknown ID rather than throwing.
        return EventData.FirstOrDefault(table => table.ID == id);
    }

    public PropertyTable GetStatusData(string id)
    {
        return StatusData.FirstOrDefault(table => table.ID == id);
    }

    public int GetRedCount()
    {
        return players.Count(player => player.playerFaction == Faction.Red);
    }

    public int GetInfectedCount()
    {
        return GetRedCount();
    }

    public int GetApparentFactionCount(Faction faction)
    {
        // Leaves out the active player and counts sides as CheckFaction reports them rather than
        // reading playerFaction.
        return players.Count(player => player != activePlayer && player.CheckFaction() == faction);
    }

    public int GetApparentInitialTeamCount(Faction faction)
    {
        return players.Count(player => player != activePlayer && player.CheckInitialFaction() == faction);
    }

    /// <summary>
    /// With no fromPlayer the vote is always recorded, since the silence and repeat checks need a
    /// voter.
    /// </summary>
    public void VoteForPlayer(Player forPlayer, Player fromPlayer = null)
    {
        // A silenced player's vote and a second vote from the same player are ignored.
        if (fromPlayer != null && (silencedPlayers.Contains(fromPlayer) || Votes.Any(vote => vote.fromPlayer == fromPlayer)))
            return;

        Votes.Add(new Vote { fromPlayer = fromPlayer, forPlayer = forPlayer });
    }

    public void AddVotingPower(Player player, int power)
    {
        // Adds to the current power, which starts at 1: a first AddVotingPower(p, 1) leaves p with
        // 2, a second with 3.
        votingPower[player] = GetVotingPower(player) + power;
    }

    private int GetVotingPower(Player player)
    {
        int power;
        return player != null && votingPower.TryGetValue(player, out power) ? power : 1;
    }

    public void SilencePlayer(Player player)
    {
        // Only later VoteForPlayer calls are refused; a vote already in Votes still counts.
        silencedPlayers.Add(player);
    }

    /// <summary>
    /// Called after the last vote: the single highest total above zero is voted out; a tie goes to
    /// the hunter's target when it is among the highest, else nobody is.
    /// </summary>
    public void CountVotes()
    {
        // Every player starts at 0, so players nobody voted for still take part in the Max below.
        Dictionary<Player, int> totals = players.ToDictionary(player => player, player => 0);
        foreach (Vote vote in Votes)
            totals[vote.forPlayer] += GetVotingPower(vote.fromPlayer);
        foreach (Player player in players)
            totals[player] = Mathf.Max(totals[player] - player.protectedVotes, 0);

        int highest = totals.Values.Max();
        Player[] leaders = players.Where(player => totals[player] == highest).ToArray();

        // E.g. totals A 3, B 3, C 1: with hunterTarget B, B is voted out; with any other target or
        // none, nobody is, and all totals at 0 also leave nobody.
        if (highest <= 0)
            voteKilledPlayer = null;
        else if (leaders.Length == 1)
            voteKilledPlayer = leaders[0];
        else
            voteKilledPlayer = leaders.Contains(hunterTarget) ? hunterTarget : null;

        // Each CountVotes call counts as a played game, which also drives the review popup
        // interval.
        SaveData.Singleton.stats.gamesPlayed++;
        SaveData.Singleton.SaveStats();
    }

    public bool HasBoughtPack(string packID)
    {
        return boughtPacks.Contains(packID);
    }

    public void AddBoughtPack(string packID)
    {
        boughtPacks.Add(packID);
    }

    public bool HasPurchasedEvent(PropertyTable eventData)
    {
        // Only the first pack-flagged set holding the event decides it; an event in no pack, or in
        // a pack that isn't premium, counts as purchased.
        PropertyTable pack = eventSetData.FirstOrDefault(set => set["IsPack"].AsBool && eventSets[set.ID].Contains(eventData.ID));
        return pack == null || !PremiumPacks.Contains(pack.ID) || HasBoughtPack(pack.ID);
    }

    public bool HasPurchasedRole(PropertyTable roleData)
    {
        // An empty Pack field marks a role that needs no purchase.
        return roleData["Pack"].AsString == string.Empty || HasBoughtPack(roleData["Pack"].AsString);
    }

    public bool IsEventEnabled(PropertyTable eventData)
    {
        return HasPurchasedEvent(eventData) && !eventData["Banned"].AsBool;
    }

    public bool IsRoleEnabled(PropertyTable roleData)
    {
        if (roleSelection == RoleSelection.Off)
            return false;

        // Bans apply only in Custom mode; in any other mode but Off a purchased banned role stays
        // enabled.
        return HasPurchasedRole(roleData) && (roleSelection != RoleSelection.Custom || !roleData["Banned"].AsBool);
    }

    public void SetRoleSelectionMode(RoleSelection mode)
    {
        // Saved at once, unlike bans, which reach the config only when StartGame runs.
        roleSelection = mode;
        SaveData.Singleton.config.roleSelection = (int)mode;
        SaveData.Singleton.SaveConfig();
    }

    public void OpenBuyPopup()
    {
        buyPopupTab.SetUpState(false);
    }

    public void SetInputBlocked(bool blocked)
    {
        inputBlocker.SetActive(blocked);
    }

    public void Mute()
    {
        audioPlayer.mute = true;
    }

    public void UnMute()
    {
        audioPlayer.mute = false;
    }
}
