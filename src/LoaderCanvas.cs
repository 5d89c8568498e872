/*
 * Holds the loading screen's image and text references and a set of visual presets.
 * setLoaderPreset applies one preset's background sprite and font color. Show and Hide toggle the
 * whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class LoaderGraphics
{
    public Sprite background;
    public Sprite spotArt;
    public Color fontColor;
}
public class LoaderCanvas : MonoBehaviour
{
    public Image backgroundImage;
    public Image spotArt;
    public TextMeshProUGUI loadingText;
    public LoaderGraphics[] setups;

    /// <summary>
    /// The index must lie within setups; LoaderManager passes the settings' LoaderPreset value cast
    /// to int.
    /// </summary>
    public void setLoaderPreset(int index)
    {
        backgroundImage.sprite = setups[index].background;

        loadingText.color = setups[index].fontColor;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
