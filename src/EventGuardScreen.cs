using UnityEngine;

public class EventGuardScreen : RoleGuardScreen
{
    /// <summary>
    /// Opens the active player's event screen, the prefab named after the event's ID.
    /// </summary>
    public override void Continue()
    {
        nextScreen = GameManager.Singleton.GetEventScreen(GameManager.Singleton.GetActivePlayerEventData().ID);

        base.Continue();
    }
}
