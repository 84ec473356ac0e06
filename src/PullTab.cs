/*
 * Moves a target RectTransform along one axis between two limits computed at Start from its
 * initial anchored position and size. While the pointer is held, the target follows it; otherwise
 * it eases toward the limit chosen by isUp. SetUpState is the only method that changes isUp: it
 * fires OnOpened or OnClosed, plays the tab sound, and puts the optional closer overlay behind the
 * target. Update also fades the closer, rotates the target with its position, and consumes the
 * toggleState request flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class PullTab : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private enum Orientation { Horizontal, Vertical }

    [SerializeField]
    private Orientation orientation;

    [SerializeField]
    private bool startsAtMax;

    [SerializeField]
    private RectTransform target;
    [SerializeField]
    private float padding;
    [SerializeField]
    private float smoothTime;

    [SerializeField]
    private GameObject closer;
    [SerializeField]
    private float maxCloserAlpha;
    private Button closerButton;
    private Image closerImage;
    private AlphaCollab closerAlpha;

    [SerializeField]
    private bool sortFrontOnPull;

    private bool pointerDown;
    private float pointerDownTime;
    /// <summary>
    /// Pointer coordinate along the axis at the moment of the press; it is only ever used as a
    /// difference from the current pointer coordinate.
    /// </summary>
    private float grabPosition;

    private float minPosition;
    private float maxPosition;
    /// <summary>
    /// Target position at the press; while dragging, the position is startPosition plus the
    /// pointer's movement since the press.
    /// </summary>
    private float startPosition;

    [SerializeField]
    private float upRotation;
    [SerializeField]
    private float downRotation;

    /// <summary>
    /// True means the target rests at maxPosition; whether that counts as open depends on
    /// startsAtMax.
    /// </summary>
    public bool isUp;

    public UnityEvent OnOpened;
    public UnityEvent OnClosed;

    /// <summary>
    /// Setting this true from outside requests one flip of the state on the next Update, after
    /// which the flag is cleared.
    /// </summary>
    public bool toggleState;
    public bool hidden;

    private float velocity;
    /// <summary>
    /// Within this many units of the resting limit, the target jumps onto it instead of easing
    /// further.
    /// </summary>
    private float snapThreshold = 5;
    /// <summary>
    /// Presses released within this many seconds of unscaled time count as clicks and toggle the
    /// state.
    /// </summary>
    private float clickTime = 0.5f;

    // Use this for initialization
    void Start()
    {
        // set our position limit
        if (target != null)
        {
            // When starting at max, the current position is the upper limit and the range reaches
            // one size back, reduced by padding. For example, y 200, height 300 and padding 20
            // give limits -80 to 200.
            if (startsAtMax)
            {
                maxPosition = orientation == Orientation.Horizontal ?
                    target.anchoredPosition.x : target.anchoredPosition.y;
                minPosition = maxPosition - (
                    orientation == Orientation.Horizontal ?
                    target.sizeDelta.x : target.sizeDelta.y) + padding;
                isUp = true;
            }
            else
            {
                minPosition = orientation == Orientation.Horizontal ?
                    target.anchoredPosition.x : target.anchoredPosition.y;
                maxPosition = minPosition + (
                    orientation == Orientation.Horizontal ?
                    target.sizeDelta.x : target.sizeDelta.y) - padding;
            }
        }
   
        if (OnOpened == null)
            OnOpened = new UnityEvent();

        if (OnClosed == null)
            OnClosed = new UnityEvent();
            
        // setup 'closer' variables
        if (closer != null)
        {
            closerButton = closer.GetComponentInChildren<Button>();
            closerImage = closer.GetComponentInChildren<Image>();
            closerAlpha = closer.GetComponentInChildren<AlphaCollab>();

            // The closer always asks for the starting state, which closes the tab.
            closerButton.onClick.AddListener(() => SetUpState(startsAtMax));
        }

        if (hidden)
            transform.parent.gameObject.SetActive(false);

    }

    void Update()
    {
        if (target == null)
            return;

        float desiredPosition;

        float mouseOrientationPosition = orientation == Orientation.Horizontal ?
            Input.mousePosition.x : Input.mousePosition.y;
        float targetOrientationPosition = orientation == Orientation.Horizontal ?
            target.anchoredPosition.x : target.anchoredPosition.y;

        if (pointerDown)
        {
            // The clamp below keeps a dragged target inside the limits however far the pointer
            // moves.
            desiredPosition = startPosition + (mouseOrientationPosition - grabPosition);
        }
        else
        {
            if (isUp)
            {
                // Once within snapThreshold of maxPosition, or past it, the position snaps.
                // SmoothDamp gets unscaled time, so easing continues while timeScale is zero.
                desiredPosition = maxPosition - targetOrientationPosition < snapThreshold ? maxPosition :
                    Mathf.SmoothDamp(targetOrientationPosition, maxPosition,
                    ref velocity, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
            }
            else
            {
                desiredPosition = targetOrientationPosition - minPosition < snapThreshold ? minPosition :
                    Mathf.SmoothDamp(targetOrientationPosition, minPosition,
                    ref velocity, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
            }
        }

        desiredPosition = Mathf.Clamp(desiredPosition, minPosition, maxPosition);
        float delta = desiredPosition - (orientation == Orientation.Horizontal ?
            target.anchoredPosition.x : target.anchoredPosition.y);

        // Movement and the closer fade run while the target moves or while the tab is open,
        // meaning isUp differs from startsAtMax. A hidden tab that is closed and at rest
        // deactivates its parent.
        if (Mathf.Abs(delta) > 0 || isUp != startsAtMax)
        {
            target.anchoredPosition = orientation == Orientation.Horizontal ? new Vector3(desiredPosition, target.anchoredPosition.y, 0) :
            new Vector3(target.anchoredPosition.x, desiredPosition, 0);

            if (closerAlpha != null)
            {
                // The fraction along the range is flipped when starting at max, so it is 0 at the
                // closed end. With limits -80 to 200, position 130 gives 0.75, flipped to 0.25.
                float alpha = Mathf.Clamp((desiredPosition - minPosition) / (maxPosition - minPosition), 0, 1);

                if (startsAtMax)
                    alpha = 1 - alpha;

                closerAlpha.SuggestAlpha(alpha * maxCloserAlpha);
            }
        }
        else if (hidden)
            transform.parent.gameObject.SetActive(false);

        if (!Mathf.Approximately(upRotation, downRotation))
        {
            // Because desiredPosition was clamped, k stays between 0 at minPosition and 1 at
            // maxPosition, so the z angle moves from downRotation to upRotation.
            float k = (desiredPosition - minPosition) / (maxPosition - minPosition);
            target.localRotation = Quaternion.Euler(new Vector3()
            {
                x = target.localEulerAngles.x,
                y = target.localEulerAngles.y,
                z = Mathf.Lerp(downRotation, upRotation, k)
            });
        }

        if (toggleState)
        {
            SetUpState(!isUp);
            toggleState = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!pointerDown && target != null)
        {
            grabPosition = orientation == Orientation.Horizontal ?
            Input.mousePosition.x : Input.mousePosition.y;
            startPosition = orientation == Orientation.Horizontal ?
            target.anchoredPosition.x : target.anchoredPosition.y;
            pointerDown = true;
            pointerDownTime = Time.unscaledTime;

            if (sortFrontOnPull)
                target.SetAsLastSibling();

            if (closerButton != null)
            {
                closerImage.raycastTarget = true;
                // The closer sits directly below the target in sibling order, which draws it
                // behind the target but above earlier siblings. If the target is first, it is
                // moved to index 1 to make room.
                int index = target.GetSiblingIndex();

                if (index > 0)
                    closer.transform.SetSiblingIndex(index - 1);
                else
                {
                    closer.transform.SetSiblingIndex(0);
                    target.SetSiblingIndex(1);
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerDown)
        {
            pointerDown = false;
            
            // A short press toggles no matter how far the pointer moved.
            if (Time.unscaledTime - pointerDownTime <= clickTime)
                SetUpState(!isUp);
            else
            {
                float mouseOrientationPosition = orientation == Orientation.Horizontal ?
                    Input.mousePosition.x : Input.mousePosition.y;

                // After a long press, moving the pointer past the grab point in the positive
                // direction leads to the up state. A release exactly at the grab point flips the
                // state from either side.
                SetUpState(isUp && mouseOrientationPosition > grabPosition
                    || !isUp && mouseOrientationPosition >= grabPosition);
            }
        }
    }

    public void SetUpState(bool upState)
    {
        // Returning early means repeated calls with the same state fire no events and play no
        // sound.
        if (isUp == upState)
            return;

        // Leaving the starting state counts as opening.
        if (upState != startsAtMax && OnOpened != null)
        {
            OnOpened.Invoke();
            GameManager.Singleton.audioPlayer.PlayOneShot(GameManager.Singleton.tabSound);

            if (sortFrontOnPull)
                target.SetAsLastSibling();

            if (closerButton != null)
            {
                closerImage.raycastTarget = true;
                int index = target.GetSiblingIndex();

                if (index > 0)
                    closer.transform.SetSiblingIndex(index - 1);
                else
                {
                    closer.transform.SetSiblingIndex(0);
                    target.SetSiblingIndex(1);
                }
            }

            if (hidden)
                transform.parent.gameObject.SetActive(true);
        }
            
        // Returning to the starting state counts as closing.
        if (upState == startsAtMax && OnClosed != null)
        {
            OnClosed.Invoke();
            GameManager.Singleton.audioPlayer.PlayOneShot(GameManager.Singleton.tabSound);
        }

        
        isUp = upState;

        if (closer != null)
            closerImage.raycastTarget = isUp != startsAtMax;
    }
}
