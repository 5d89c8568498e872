/*
 * Holds references to one track row's button, title text and background image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MusicPlayerUITrackButton : MonoBehaviour
{
    public Button button;
    public TextMeshProUGUI title;
    public Image background;
}
