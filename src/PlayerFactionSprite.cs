/*
 * Shows a DNA sprite for either the active or the target player and refreshes it each time the
 * game manager raises PostScreenInit. The handler is added in Awake and removed in OnDestroy, so a
 * destroyed object is no longer called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerFactionSprite : MonoBehaviour
{
    private enum Target { activePlayer, targetPlayer }

    [SerializeField]
    private Target target;

    // if at true, sprite display will result from known faction instead of actual faction
    [SerializeField]
    private bool showApparentFaction;

    void Awake()
    {
        GameManager.Singleton.PostScreenInit += UpdateSample;
    }

    private void UpdateSample()
    {
        Player player = target == Target.activePlayer ?
                GameManager.Singleton.activePlayer : GameManager.Singleton.targetPlayer;

        // NOTE: done to catch edge-cases
        if (player == null)
            return;

        Faction faction = showApparentFaction ?
            player.CheckFaction() : player.playerFaction;

        if (GetComponent<Image>() != null)
        {
            // Only Faction.Blue maps to the human sprite; every other faction value gets the virus
            // sprite.
            GetComponent<Image>().sprite =
                faction == Faction.Blue ? GameManager.Singleton.humanDnaSprite : GameManager.Singleton.virusDnaSprite;
        }
    }

    private void OnDestroy()
    {
        GameManager.Singleton.PostScreenInit -= UpdateSample;
    }
}
