/*
 * Turns a press on this object into progress from 0 to 1: Update adds frame time divided by
 * holdTime, reports each step through OnHoldUpdate and raises OnHoldCompleted once at 1.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Fires OnHoldCompleted once the pointer has been held down for holdTime seconds; letting go
/// earlier resets the progress.
/// </summary>
public class HoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private float holdTime = 1f;

    public event Action<float> OnHoldUpdate;
    public event Action OnHoldCompleted;

    private bool holding;
    private bool completed;
    private float progress;

    public void OnPointerDown(PointerEventData eventData)
    {
        holding = true;
        completed = false;
        progress = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        holding = false;

        // After completion a release leaves progress at 1, so listeners aren't sent back to 0.
        if (!completed)
        {
            progress = 0;
            if (OnHoldUpdate != null)
                OnHoldUpdate(progress);
        }
    }

    void Update()
    {
        if (!holding || completed)
            return;

        progress = Mathf.Min(progress + Time.deltaTime / holdTime, 1f);
        if (OnHoldUpdate != null)
            OnHoldUpdate(progress);

        if (progress >= 1f)
        {
            completed = true;
            if (OnHoldCompleted != null)
                OnHoldCompleted();
        }
    }
}
