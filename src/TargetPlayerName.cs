/*
 * Writes the target player's name into the attached Text, optionally upper-cased, on every
 * PostScreenInit and, by default, once during Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TargetPlayerName : MonoBehaviour
{
    [SerializeField]
    private bool upperCase;

    [SerializeField]
    private bool updateOnStart = true;

    void Awake()
    {
        GameManager.Singleton.PostScreenInit += UpdateName;

        // The immediate call fills the Text without waiting for the next PostScreenInit; it
        // changes nothing while no target player is set.
        if (updateOnStart)
            UpdateName();
    }

    private void UpdateName()
    {
        if (GameManager.Singleton.targetPlayer != null)
        {
            string name = GameManager.Singleton.targetPlayer.playerName;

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
