using UnityEngine;

public class VoteScreen : Screen
{
    [SerializeField]
    private GameObject voteGuardScreen;
    [SerializeField]
    private GameObject resultScreen;

    public override bool CanContinue()
    {
        return picker != null && picker.PicksMade();
    }

    /// <summary>
    /// Casts the active player's vote and hands the device to the next voter; after the last vote
    /// the votes are counted and the result is shown.
    /// </summary>
    public override void Continue()
    {
        GameManager.Singleton.VoteForPlayer(picker.GetPickedPlayer(), GameManager.Singleton.activePlayer);

        if (GameManager.Singleton.PopNewActivePlayer())
        {
            nextScreen = voteGuardScreen;
        }
        else
        {
            GameManager.Singleton.CountVotes();
            nextScreen = resultScreen;
        }

        base.Continue();
    }
}
