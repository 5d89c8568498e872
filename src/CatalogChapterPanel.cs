/*
 * Holds the button and title text of one contents chapter entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatalogChapterPanel : MonoBehaviour
{
    public Button button;
    public TextMeshProUGUI title;
}
