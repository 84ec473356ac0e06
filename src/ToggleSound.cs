/*
 * Toggles game sound through GameManager, with the label naming the action the next press will
 * take.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleSound : MonoBehaviour
{

    private Text label;
    /// <summary>
    /// Assumes sound starts on; the state isn't read from GameManager.
    /// </summary>
    private bool soundOn = true;

    private void Start()
    {
        label = GetComponentInChildren<Text>();
        if (label != null)
        {
            // Sound is on at start, so the label offers turning it off.
            label.text = Localizer.Singleton.GetString("SoundOff");
        }
    }

    public void Toggle()
    {
        if (soundOn)
        {
            GameManager.Singleton.Mute();
            if (label != null)
            {
                label.text = Localizer.Singleton.GetString("SoundOn");
            }
            soundOn = false;
        }
        else
        {
            GameManager.Singleton.UnMute();
            if (label != null)
            {
                label.text = Localizer.Singleton.GetString("SoundOff");
            }
            soundOn = true;
        }
    }
}
