/*
 * Holds references to three banner Text fields: player name, win condition and result.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusBanner : MonoBehaviour
{
    public Text playerName;
    public Text winCondition;
    public Text resultText;
}
