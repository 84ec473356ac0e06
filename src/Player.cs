/*
 * Holds one player's game state: real, initial and apparent faction, status-effect tags with
 * tag-keyed target players, received events, vote protection and win rules. Init wipes the
 * per-game lists and the faction so the object can be reused, and SetFaction then records the
 * first faction assigned after that as the initial one. Role delegates and game code mark a player
 * with tags and an apparent faction, which CheckFaction and CheckInitialFaction report in place of
 * the real values. HasWon combines any added conditions with the base rule for the player's
 * faction, unless an override condition is set.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;

public class Player
{
    public string playerName;
    public Faction playerInitialFaction
    {
        get
        {
            return initialFaction;
        }
    }
    public Faction playerFaction
    {
        get
        {
            return faction;
        }
    }
    public string[] StatusEffects
    {
        get
        {
            // ToArray returns a new array, so callers can't change the tag list through it.
            return statusEffectTags.ToArray();
        }
    }

    public delegate bool WinCondition(Player player);

    private List<WinCondition> winConditions = new List<WinCondition>();
    private Faction initialFaction;
    private Faction faction;
    private Faction apparentFaction;
    private List<string> statusEffectTags = new List<string>();
    private Dictionary<string, Player> statusTargets = new Dictionary<string, Player>();
    public int protectedVotes;
    private List<PropertyTable> events = new List<PropertyTable>();
    public bool immunity;
    private WinCondition overrideWinCondition = null;

    public Player() { playerName = string.Empty; }
    public Player(string name)
    {
        playerName = TextUtils.Capitalize(name);
    }

    public void Init()
    {
        winConditions = new List<WinCondition>();
        overrideWinCondition = null;
        // Tags are cleared before SetFaction so a leftover Loyal or Ambassador tag can't block the
        // reset to None.
        statusEffectTags = new List<string>();
        statusTargets = new Dictionary<string, Player>();
        events = new List<PropertyTable>();
        SetFaction(Faction.None);
    }

    public bool SetFaction(Faction newFaction)
    {
        // Once a faction is set, a Loyal or Ambassador tag locks it; reassigning the current
        // faction also returns false and changes nothing.
        if (faction != Faction.None && (HasStatusEffect("Loyal") || HasStatusEffect("Ambassador") || newFaction == faction))
        {
            return false;
        }
        // Only an assignment made while the faction is None is recorded as initial, so after Init
        // the next real faction becomes initialFaction.
        if (faction == Faction.None)
        {
            initialFaction = newFaction;
        }
        faction = newFaction;
        return true;
    }

    public void SetApparentFaction(Faction newFaction)
    {
        apparentFaction = newFaction;
    }

    public Faction CheckFaction()
    {
        // An apparent faction, when set, masks the real one; e.g. a Red player with apparent Blue
        // reports Blue.
        return apparentFaction != Faction.None ? apparentFaction : faction;
    }

    public Faction CheckInitialFaction()
    {
        return apparentFaction == Faction.None ? initialFaction : apparentFaction;
    }

    public string GetStatusText()
    {
        // Faction name, then one tag per line; e.g. Red with the Loyal tag gives "Red\nLoyal".
        StringBuilder builder = new StringBuilder(faction.ToString());
        for (int i = 0; i < statusEffectTags.Count; i++)
        {
            builder.Append("\n");
            builder.Append(statusEffectTags[i]);
        }
        return builder.ToString();
    }

	public static WinCondition blueWinCondition = delegate (Player player)
	{
        // && binds before ||, so Blue wins if the vote-killed player is not Blue and lacks Strain,
        // or if no one was vote-killed and the infected count is zero.
        return GameManager.Singleton.voteKilledPlayer != null &&
            GameManager.Singleton.voteKilledPlayer.playerFaction != Faction.Blue &&
            !GameManager.Singleton.voteKilledPlayer.HasStatusEffect("Strain") ||
            GameManager.Singleton.voteKilledPlayer == null &&
                GameManager.Singleton.GetInfectedCount() == 0;
    };

    public static WinCondition redWinCondition = delegate (Player player)
    {
        // Used for every faction other than Blue: wins when nobody was vote-killed, or when the
        // killed player was Blue without Strain.
        return GameManager.Singleton.voteKilledPlayer == null ||
            GameManager.Singleton.voteKilledPlayer.playerFaction == Faction.Blue &&
            !GameManager.Singleton.voteKilledPlayer.HasStatusEffect("Strain");
    };

    public void AddWinCondition(WinCondition condition)
    {
        winConditions.Add(condition);
    }

    public void SetOverrideWinCondition(WinCondition condition)
    {
        overrideWinCondition = condition;
    }

    public bool HasWon()
    {
        // An override replaces both the added conditions and the faction rule.
        if (overrideWinCondition != null)
        {
            return overrideWinCondition(this);
        }

        bool hasWon = true;
        for (int i = 0; i < winConditions.Count; i++)
        {
            // && short-circuits, so conditions after the first false one are not invoked; with no
            // added conditions only the faction rule decides.
            hasWon = hasWon && winConditions[i](this);
        }
        WinCondition condition = faction == Faction.Blue ? blueWinCondition : redWinCondition;
        hasWon = hasWon && condition(this);
        return hasWon;
    }

    public void AddStatusEffect(string tag)
    {
        statusEffectTags.Add(tag);
    }

    public void AddStatusTarget(string tag, Player target)
    {
        // Dictionary.Add throws ArgumentException if the tag already has a target.
        statusTargets.Add(tag, target);
    }

    public Player GetStatusTarget(string tag)
    {
        return statusTargets.ContainsKey(tag) ? statusTargets[tag] : null;
    }

    public bool HasStatusEffect(string tag)
    {
        return statusEffectTags.Contains(tag);
    }

    public bool CanGetEvent(PropertyTable eventData)
    {
        for (int i = 0; i < events.Count; i++)
        {
            // An event is refused if one with the same ID was given, or one with the same
            // Category, except that Category 0 never counts as a match.
            if (eventData["ID"].AsString == events[i]["ID"].AsString ||
                eventData["Category"].AsInt != 0 && eventData["Category"].AsInt == events[i]["Category"].AsInt)
            {
                return false;
            }
        }

        return true;
    }

    public void GiveEvent(PropertyTable eventData)
    {
        events.Add(eventData);
    }

    public PropertyTable GetLastEvent()
    {
        if (events.Count > 0)
        {
            return events[events.Count-1];
        }

        // Null when no event has been given yet.
        return null;
    }

    public void ProtectFromVote()
    {
        protectedVotes += 1;
    }
}
