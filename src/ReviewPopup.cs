/*
 * Review prompt whose two buttons both mark the review as dismissed in saved stats, save the stats
 * and raise the popup's pull tab. The review button also opens the store page on iPhone or
 * Android, or a website on any other platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewPopup : MonoBehaviour
{
    [SerializeField] Button reviewButton;
    [SerializeField] Button dismissButton;

    void Start()
    {
        // Captured by both button handlers below.
        PullTab tab = GetComponentInChildren<PullTab>();

        reviewButton.onClick.AddListener(delegate {
            // Saved before the link opens, so the prompt counts as dismissed whether or not a
            // review is written.
            SaveData.Singleton.stats.reviewDismissed = true;
            SaveData.Singleton.SaveStats();
            tab.SetUpState(true);
            if(Application.platform == RuntimePlatform.IPhonePlayer)
                Application.OpenURL("https://itunes.apple.com/us/app/app-name/id000000000");
            else if(Application.platform == RuntimePlatform.Android)
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
            else
                Application.OpenURL("www.app-site.example");
        });

        dismissButton.onClick.AddListener(delegate {
            SaveData.Singleton.stats.reviewDismissed = true;
            SaveData.Singleton.SaveStats();
            tab.SetUpState(true);
        });
    }
}
