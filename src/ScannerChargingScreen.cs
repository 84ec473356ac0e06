/*
 * Waits the charge time from GameManager after Start, then keeps asking it to open the scanner
 * login screen.
 */
using UnityEngine;

public class ScannerChargingScreen : MonoBehaviour
{
    public GameObject scannerLoginScreen;

    float chargeFinishedTime;

	void Start() 
    {
        chargeFinishedTime = Time.time + GameManager.Singleton.GetChargeTime();
	}
	
	void Update() 
    {
	    if(Time.time >= chargeFinishedTime)
        {
            GameManager.Singleton.OpenScreen(scannerLoginScreen);
        }
	}
}
