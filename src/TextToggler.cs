/*
 * Each Toggle call switches the attached Text between its text at Awake and altText, starting with
 * altText on the first call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextToggler : MonoBehaviour
{
    private Text toggleText;
    [SerializeField]
    private string altText;
    private string defText;
    private bool defSet = true;

    void Awake()
    {
        toggleText = GetComponent<Text>();
        // Text changed by other code after Awake is not remembered as the default.
        defText = toggleText.text;
    }

    public void Toggle()
    {
        if (defSet)
            toggleText.text = altText;
        else
            toggleText.text = defText;

        defSet = !defSet;
    }
}
