/*
 * Opens and closes a reference sheet through the animator's "In" bool, pausing the game while the
 * sheet is in.
 */
using UnityEngine;

public class ReferenceSheetController : MonoBehaviour
{
    [SerializeField] GameObject pauseButtons;

    public Animator sheetAnimator;

    void Awake()
    {
        
    }

    void Update()
    {
        
    }

    void UpdateSheet()
    {
    }

    public void ToggleSheet()
    {
        if (!sheetAnimator.GetBool("In"))
        {
            // A timeScale of 0 freezes scaled time while the sheet is shown; the pause buttons are
            // hidden here and shown again on close.
            Time.timeScale = 0;

            if (sheetAnimator)
                sheetAnimator.SetBool("In", true);

            pauseButtons.SetActive(false);
        }
        else
        {
            Time.timeScale = 1f;

            if (sheetAnimator)
                sheetAnimator.SetBool("In", false);

            pauseButtons.SetActive(true);
        }
    }

}
