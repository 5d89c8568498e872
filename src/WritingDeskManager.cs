using UnityEngine;

/// <summary>
/// The writing desk scene: makes the e-card picture that Email uploads, and returns to the scene
/// the desk was opened from.
/// </summary>
public class WritingDeskManager : MonoBehaviour
{
    public Texture2D cardDesign;

    /// <summary>
    /// A new texture holding the card as it is now, so later edits do not change a sent card.
    /// </summary>
    public Texture2D GenerateOutputTexture()
    {
        Texture2D output = new Texture2D(cardDesign.width, cardDesign.height);
        for (int y = 0; y < cardDesign.height; y++)
        {
            for (int x = 0; x < cardDesign.width; x++)
            {
                output.SetPixel(x, y, cardDesign.GetPixel(x, y));
            }
        }
        output.Apply();
        return output;
    }

    public void Back()
    {
        LoaderManager.instance.Load(new LoaderSettings
        {
            loaderPreset = LoaderPreset.COTTAGE,
            nextScenes = new string[] { PlayerPrefs.GetString("WritingDeskPrevScene") }
        });
    }
}
