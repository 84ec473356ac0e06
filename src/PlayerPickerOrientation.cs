/*
 * At Start, gives each picker a facing of +1 or -1 from its sibling index and a random tilt. It
 * applies the facing plus small random scale noise to every child, and shifts some pickers down.
 * The text transform gets the bare facing, so it mirrors along with the picker.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class PlayerPickerOrientation : MonoBehaviour
{
    [SerializeField]
    private RectTransform text;

    [SerializeField]
    private float maxScaleY;

    [Header("Grid")]
    [SerializeField]
    private int maxRows = 4;

    [SerializeField]
    private float oddYOffset = 100;

    [Header("Scale Variance")]
    [SerializeField]
    private float minScaleX = -0.04f;

    [SerializeField]
    private float maxScaleX = 0.04f;

    [SerializeField]
    private float minScaleY = -0.05f;

    [Header("Rotational Variance")]
    [SerializeField]
    private float minRotation = -3;

    [SerializeField]
    private float maxRotation = 3;

    private void Start()
    {
        // initialize orientation of the picker.
        int orientation = 1;

        // With at most maxRows siblings, odd indices flip: 0 faces +1, 1 faces -1, 2 faces +1.
        if (transform.parent.childCount <= maxRows &&
            transform.GetSiblingIndex() % 2 == 1)
            orientation = -1;

        // With more siblings, pairs share a facing. gridY rounds the index down to even, and a
        // pair flips unless that start is a multiple of 4: indices 0,1 face +1, 2,3 face -1, 4,5
        // face +1.
        if (transform.parent.childCount > maxRows)
        {
            int gridX = transform.GetSiblingIndex();
            int gridY = gridX % 2 == 0 ? gridX : gridX - 1;

            if (gridY % 4 != 0)
                orientation = -1;
        }

        transform.localEulerAngles = new Vector3(0, 0, Random.Range(minRotation, maxRotation));
        float scaleX = orientation + Random.Range(minScaleX, maxScaleX);
        // The noise is added to the facing, so a facing of -1 with noise 0.02 gives a scale of
        // -0.98.
        float scaleY = orientation + Random.Range(minScaleY, maxScaleY);

        // Odd-indexed pickers move down by oddYOffset only when the sibling count is odd.
        float yOffset = transform.parent.childCount % 2 == 1 && transform.GetSiblingIndex() % 2 == 1 ? oddYOffset : 0;

        foreach (Transform child in transform)
        {
            child.localScale = new Vector2() { x = scaleX, y = scaleY };
            child.transform.localPosition = child.transform.localPosition + Vector3.down * yOffset;
        }

        // hacking sense of orientation to text
        text.localScale = Vector2.one * orientation;
    }
}
