/*
 * Shows or hides a container of buttons and swaps the menu-dots icon to match, keeping the state
 * in IsOpen. Awake applies isOpenOnStart, and each onClick flips the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandUI : MonoBehaviour
{
    public bool IsOpen { get; private set; }

    public GameObject buttonContainer;

    public bool isOpenOnStart;

    [SerializeField] Image menuDotsIconImage;
    [SerializeField] Sprite menuDotsIconSprite;
    [SerializeField] Sprite menuDotsIconSelectedSprite;

    private void Awake()
    {
        forceExpandUI(isOpenOnStart);

    }

    public void onClick()
    {
        forceExpandUI(!IsOpen);
    }

    /// <summary>
    /// This is the only place that changes IsOpen, the container and the icon, and it sets all
    /// three together.
    /// </summary>
    public void forceExpandUI(bool open)
    {
        IsOpen = open;
        buttonContainer.SetActive(open);
        menuDotsIconImage.sprite = open ? menuDotsIconSelectedSprite : menuDotsIconSprite;
    }
}
