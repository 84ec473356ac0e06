using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Applies one alpha to every Image and Text on this object and below.
/// </summary>
public class AlphaCollab : MonoBehaviour
{
    public void SuggestAlpha(float alpha)
    {
        foreach (Image image in GetComponentsInChildren<Image>())
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);

        foreach (Text text in GetComponentsInChildren<Text>())
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
    }
}
