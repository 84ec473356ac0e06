using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Swaps the materials of a button's background image, foreground image and TextMeshPro label
/// between a selected set and an unselected set.
/// </summary>
public class PresetButton : MonoBehaviour
{
    public Image buttonBackground;
    public Material unselectedBackgroundMaterial;
    public Material selectedBackgroundMaterial;

    public Image buttonForeground;
    public Material unselectedForegroundMaterial;
    public Material selectedForegroundMaterial;

    public TextMeshProUGUI buttonText;
    public Material unselectedTextMaterial;
    public Material selectedTextMaterial;

    /// <summary>
    /// Starts false, so calling SetSelected(false) before any SetSelected(true) changes nothing and
    /// the materials assigned in the scene stay in place.
    /// </summary>
    private bool selected = false;

    public void SetSelected(bool newSelected)
    {
        // Materials are only reassigned when the selection actually changes.
        if (newSelected != selected)
        {
            selected = newSelected;

            buttonBackground.material = selected ? selectedBackgroundMaterial : unselectedBackgroundMaterial;
            buttonForeground.material = selected ? selectedForegroundMaterial : unselectedForegroundMaterial;
            buttonText.fontMaterial = selected ? selectedTextMaterial : unselectedTextMaterial;
        }
    }
}
