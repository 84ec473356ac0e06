/*
 * Connects a HoldButton to a fill image and a parent Screen. Hold progress drives the image's
 * fillAmount, and completing the hold unsubscribes both handlers and calls Continue on the screen.
 * References left empty in the inspector are looked up among children or parents at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestartButton : MonoBehaviour
{
    [SerializeField]
    private HoldButton holdButton;
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Screen screen;

    // Use this for initialization
    void Start()
    {
        if (holdButton == null)
            holdButton = GetComponentInChildren<HoldButton>();
        if (fillImage == null)
        {
            // The first child Image of Filled type, in GetComponentsInChildren order, becomes the
            // fill; if there is none, fillImage stays null.
            Image[] images = GetComponentsInChildren<Image>();

            foreach (Image image in images)
            {
                if (image.type == Image.Type.Filled)
                {
                    fillImage = image;
                    break;
                }
            }
        }
        if (screen == null)
            screen = GetComponentInParent<Screen>();

        if (holdButton != null)
        {
            holdButton.OnHoldUpdate += UpdateFill;
            holdButton.OnHoldCompleted += RestartGame;
        }
    }

    public void UpdateFill(float progress)
    {
        fillImage.fillAmount = progress;
    }

    public void RestartGame()
    {
        // Removing both handlers first makes the completion act only once, even if the button
        // completes another hold.
        holdButton.OnHoldUpdate -= UpdateFill;
        holdButton.OnHoldCompleted -= RestartGame;

        if (screen != null)
            screen.Continue();
    }
}
