using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PivotOut : MonoBehaviour
{
    public enum Orientation { Horizontal, Vertical }

    // horizontal axis or vertical axis?
    [SerializeField]
    private Orientation orientation;

    // which state this object should exist in at the start of the scene
    [SerializeField]
    private bool startOut;

    // pivot magnitudes for in and out states
    [SerializeField]
    private float inPosition = 1f;
    [SerializeField]
    private float outPosition = 0;

    // duration of transition
    [SerializeField]
    private float transitionTime = 0.2f;

    // internal values and references
    private bool isIn = true;
    private float timer;
    private RectTransform rTransform;

    // Use this for initialization
    void Start()
    {
        rTransform = GetComponent<RectTransform>();

        // initialize as desired state
        if (startOut)
        {
            rTransform.pivot = orientation == Orientation.Horizontal ?
                new Vector2(outPosition, rTransform.pivot.y) :
                new Vector2(rTransform.pivot.x, outPosition);
            isIn = false;
            // Marks the slide as already finished so the first Update holds the out pivot.
            timer = transitionTime;
            gameObject.SetActive(false);
        }
            
    }

    public void SetIn(bool newIn)
    {
        if (newIn != isIn)
        {
            isIn = newIn;
            // Reversing mid-transition restarts from the mirrored point, so the pivot continues
            // from where it is instead of jumping; e.g. 0.05s into a 0.2s slide gives 0.15s.
            timer = transitionTime - timer;

            // enable early to allow transition magic
            if (isIn)
                gameObject.SetActive(true);
        }
    }

    void Update()
    {
        timer = Mathf.Min(timer + Time.deltaTime, transitionTime);
        // A zero transitionTime snaps straight to the end value instead of dividing by zero.
        float alpha = transitionTime > 0 ? MathUtils.SmoothAlpha(timer / transitionTime) : 1;
        float pivotValue = isIn ? Mathf.Lerp(outPosition, inPosition, alpha) : Mathf.Lerp(inPosition, outPosition, alpha);
        rTransform.pivot = orientation == Orientation.Horizontal ?
                new Vector2(pivotValue, rTransform.pivot.y) :
                new Vector2(rTransform.pivot.x, pivotValue);

        // Stays active while going in or still travelling; deactivates only once an outgoing slide
        // has reached outPosition.
        gameObject.SetActive(isIn || !Mathf.Approximately(pivotValue, outPosition));
    }
}
