/*
 * Fills this object with one entry per player except the GameManager's active player, wiring each
 * entry's button to TogglePick, and keeps the picks in the order they were made so that PicksMade
 * and the getters report them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists every player but the active one; tapping an entry picks or unpicks that player, and a
/// pick beyond picksNeeded drops the oldest.
/// </summary>
public class PlayerPicker : MonoBehaviour
{
    [SerializeField]
    private GameObject entryPrefab;
    [SerializeField]
    private int picksNeeded = 1;

    private List<Player> picks = new List<Player>();

    void Start()
    {
        foreach (Player player in GameManager.Singleton.GetPlayers())
        {
            if (player == GameManager.Singleton.activePlayer)
                continue;

            GameObject entry = Instantiate(entryPrefab, transform);
            entry.name = player.playerName;
            entry.GetComponentInChildren<Text>().text = player.playerName;
            Player closurePlayer = player;
            entry.GetComponentInChildren<Button>().onClick.AddListener(() => TogglePick(closurePlayer));
        }
    }

    private void TogglePick(Player player)
    {
        if (picks.Remove(player))
            return;

        picks.Add(player);
        // Keeps at most picksNeeded picks. With picksNeeded 2 and picks [A, B], picking C gives
        // [A, B, C] and then drops A, leaving [B, C].
        if (picks.Count > picksNeeded)
            picks.RemoveAt(0);
    }

    public bool PicksMade()
    {
        return picks.Count >= picksNeeded;
    }

    public Player GetPickedPlayer()
    {
        return picks.Count > 0 ? picks[0] : null;
    }

    public Player[] GetPickedPlayers()
    {
        return picks.ToArray();
    }
}
