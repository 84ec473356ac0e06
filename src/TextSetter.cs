/*
 * At Start, looks up the localized string for stringTag and passes it through placeholder
 * replacement into a Text. If no Text is assigned, the object's own Text is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextSetter : MonoBehaviour
{
    [SerializeField]
    private string stringTag;
    [SerializeField]
    private Text text;

    void Start()
    {
        if (text == null)
            text = GetComponent<Text>();

        if (text != null)
        {
            text.text = Localizer.Singleton.GetString(stringTag);
            text.text = TextUtils.ReplacePlaceholders(text.text, false);
        }
    }
}
