/*
 * Opens the feedback web page through Application.OpenURL.
 */
using UnityEngine;

public class Feedback : MonoBehaviour
{
    public void OpenFeedbackPage()
    {
        Application.OpenURL("https://www.game-site.example/feedback");
    }
}
