using UnityEngine;

public class EventWaitingScreen : Screen
{
    [SerializeField]
    private GameObject eventGuardScreen;
    [SerializeField]
    private GameObject voteStartScreen;

    /// <summary>
    /// Once the scanner has waited out the event's time, the next player gets their turn, or the
    /// vote starts after the last one.
    /// </summary>
    public override void Init()
    {
        ScannerChargingScreen scanner = GetComponent<ScannerChargingScreen>();

        if (GameManager.Singleton.PopNewActivePlayer())
            scanner.scannerLoginScreen = eventGuardScreen;
        else
            scanner.scannerLoginScreen = voteStartScreen;

        base.Init();
    }
}
