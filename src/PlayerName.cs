/*
 * Writes the active or the target player's name into the attached Text, optionally upper-cased,
 * whenever the game manager raises PostScreenInit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PlayerName : MonoBehaviour
{
    private enum Target { activePlayer, targetPlayer }

    [SerializeField]
    private Target target;

    [SerializeField]
    private bool upperCase;

    void Awake()
    {
        GameManager.Singleton.PostScreenInit += UpdateName;
    }

    private void UpdateName()
    {
        // Nothing is written until an active player exists, so before then the Text keeps its
        // previous contents.
        if (GameManager.Singleton.activePlayer != null)
        {
            string name = target == Target.activePlayer ?
                GameManager.Singleton.activePlayer.playerName : GameManager.Singleton.targetPlayer.playerName;

            if (upperCase)
                name = name.ToUpper();

            GetComponent<Text>().text = name;
        }
    }

    private void OnDestroy()
    {
        GameManager.Singleton.PostScreenInit -= UpdateName;
    }
}
