/*
 * Base for game screens. Init animates in every screen-controlled UITransition, sets the shared
 * overlays from the flags, applies a positive time limit, finds a child PlayerPicker and plays the
 * init audio, delayed if configured. Until continued is set, Update refreshes the finger button
 * and auto-continues once continueTime has passed. Continue opens nextScreen, animates the
 * transitions out and sets continued. Subclasses override CanContinue to hold the player back.
 */
using UnityEngine;

public class Screen : MonoBehaviour
{
    [SerializeField]
    protected bool hasPlayerTag;
    [SerializeField]
    protected bool hasEventHeading;
    [SerializeField]
    protected bool hasOverview;
    [SerializeField]
    protected bool isPrivate;
    [SerializeField]
    protected bool isShared;

    [SerializeField]
    protected bool hasFingerButton = true;

    [SerializeField]
    public GameObject nextScreen;

    [SerializeField]
    protected float screenTimeLimit = 0;

    [SerializeField]
    protected AudioClip initAudio;
    [SerializeField]
    protected float initAudioDelay = 0;

    protected PlayerPicker picker;

    public bool continued;
    /// <summary>
    /// A negative value turns off auto-continue; nothing in this class sets it.
    /// </summary>
    protected float continueTime = -1;

    public bool overrideTimer;

    private UITransition[] uiTransitions;

    public bool firstScreen;

    public virtual void Init()
    {
        // Searches the whole scene for UITransition objects, not only this screen's children.
        uiTransitions = FindObjectsOfType(typeof(UITransition)) as UITransition[];

        if(uiTransitions != null)
        {
            foreach(var transition in uiTransitions)
            {
                if (transition.screenControlled)
                    transition.In(firstScreen);
            }
        }    

        GameManager.Singleton.fingerButton.SetIn(hasFingerButton && CanContinue(), firstScreen);
        GameManager.Singleton.playerTag.SetIn(hasPlayerTag, firstScreen);
        GameManager.Singleton.eventHeading.SetIn(hasEventHeading, firstScreen);
        GameManager.Singleton.overviewMenu.SetIn(hasOverview, firstScreen);
        GameManager.Singleton.hideScreenLabel.SetIn(isPrivate, firstScreen);
        GameManager.Singleton.shareLabel.SetIn(isShared, firstScreen);

        // A zero or negative limit leaves the screen without a time limit.
        if(screenTimeLimit > 0)
            GameManager.Singleton.SetScreenTimeLimit(screenTimeLimit);

        picker = GetComponentInChildren<PlayerPicker>();

        if (initAudio != null)
        {
            if (initAudioDelay <= 0)
            {
                GameManager.Singleton.audioPlayer.PlayOneShot(initAudio);
            }
            else
            {
                GameManager.Singleton.DoAfter(() =>
                {
                    GameManager.Singleton.audioPlayer.PlayOneShot(initAudio);
                },
                initAudioDelay);
            }
        }
    }

    public virtual void Update()
    {
        if (!continued)
        {
            // Re-evaluated each frame so a subclass's CanContinue can show or hide the button as
            // its state changes.
            GameManager.Singleton.fingerButton.SetIn(CanContinue() && hasFingerButton, false);
            
            if (continueTime >= 0 && Time.time >= continueTime && CanContinue())
            {
                Continue();
            }
        }
    }

    public virtual bool CanContinue()
    {
        return true;
    }

    public virtual void Continue()
    {
        // Returns without setting continued, so Update keeps checking for auto-continue.
        if (nextScreen == null)
            return;

        GameManager.Singleton.OpenScreen(nextScreen);

        uiTransitions = FindObjectsOfType(typeof(UITransition)) as UITransition[];

        if (uiTransitions != null)
        {
            foreach (var transition in uiTransitions)
            {
                if (transition.screenControlled)
                {
                    transition.Out();
                }
            }
        }
        continued = true;
    }
}
