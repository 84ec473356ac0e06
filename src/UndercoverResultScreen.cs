/*
 * Picks the result text for the target player from the active player's event data: the lying text
 * with the sprite hidden, or the Blue or Red text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UndercoverResultScreen : Screen
{
    [SerializeField]
    Text instructions;

    [SerializeField]
    GameObject factionSprite;

    PropertyTable undercoverEvent;

    public override void Init()
    {
        base.Init();

        undercoverEvent = GameManager.Singleton.GetActivePlayerEventData();

        // A mismatch between playerFaction and CheckFaction takes priority over the faction check.
        if(GameManager.Singleton.targetPlayer.playerFaction != GameManager.Singleton.targetPlayer.CheckFaction())
        {
            instructions.text = undercoverEvent["ResultsLying"].AsString;
            factionSprite.SetActive(false);
        }
        else if(GameManager.Singleton.targetPlayer.playerFaction == Faction.Blue)
        {
            instructions.text = undercoverEvent["ResultsMI6"].AsString;
        }
        else
        {
            instructions.text = undercoverEvent["ResultsKGB"].AsString;
        }

        // Placeholders are replaced after whichever branch chose the text.
        instructions.text = TextUtils.ReplacePlaceholders(instructions.text);
    }
}
