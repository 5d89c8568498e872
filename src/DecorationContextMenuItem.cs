/*
 * Configures one panel of the context menu through chainable methods, each of which sets one
 * visual part and returns the same instance, so a caller can build a panel in a single expression.
 * Reset puts every part back to a hidden, empty, non-interactive state, and it runs on each new
 * copy before any styling. The two button styles differ only in sprite and text colour. When
 * enabled, the thumbnail buttons forward their clicks to whatever listeners the action button
 * holds at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DecorationContextMenuItem : MonoBehaviour
{
    public Image background;
    public TextMeshProUGUI upperTitle;
    public Image thumbnailSelectedFrame;
    public Image thumbnail;
    public Image bigThumbnail;
    public TextMeshProUGUI subtitle;
    public RectTransform currencyButtonParent;
    public TextMeshProUGUI currencyText;
    public GameObject decorationAppliedTextParent;
    public Button actionButton;
    public Image actionButtonImage;
    public TextMeshProUGUI actionButtonText;
    public Button thumbnailButton;
    public Button bigThumbnailButton;
    public ButtonAssets buttonAssets;

    /// <summary>
    /// Sprites and text colours for the two action-button styles: a black sprite with light text,
    /// and a line sprite with dark text.
    /// </summary>
    [System.Serializable]
    public class ButtonAssets
    {
        public Sprite buttonBlackSprite;
        public Sprite buttonLineSprite;
        public Color textColorLight;
        public Color textColorDark;
    }

    public DecorationContextMenuItem Reset()
    {
        // Small-thumbnail visibility goes through the selected frame's GameObject, while its
        // highlight is the frame Image's enabled flag; Reset clears both, along with all runtime
        // button listeners.
        HideBackground()
            .HideUpperTitle()
            .UnhighlightSmallThumbnail()
            .HideAllThumbnails()
            .HideSubtitle()
            .ResetAllText()
            .HideCurrencyText()
            .HideDecorationAppliedMessage()
            .RemoveButtonAction()
            .ToggleSmallThumbnailButton(false)
            .ToggleBigThumbnailButton(false)
            .SetButtonActive(false);

        return this;
    }

    public DecorationContextMenuItem ResetAllText()
    {
        SetButtonText(string.Empty)
            .SetCurrencyText(string.Empty)
            .SetSubtitleText(string.Empty)
            .SetUpperTitleText(string.Empty);

        return this;
    }

    public DecorationContextMenuItem ShowAndSetSubtitleText(string text)
    {
        return ShowSubtitle().SetSubtitleText(text);
    }

    public DecorationContextMenuItem ShowAndSetUpperTitleText(string text)
    {
        return ShowUpperTitle().SetUpperTitleText(text);
    }

    public DecorationContextMenuItem ShowAndSetCurrencyText(string text)
    {
        return ShowCurrencyText().SetCurrencyText(text);
    }

    public DecorationContextMenuItem MakeBlackButton(string buttonText, UnityEngine.Events.UnityAction action)
    {
        // SetButtonAction adds rather than replaces, so styling the same panel's button twice
        // leaves both actions attached unless Reset runs in between.
        SetButtonActive(true)
            .SetButtonSprite(buttonAssets.buttonBlackSprite)
            .SetButtonText(buttonText)
            .SetButtonAction(action)
            .SetButtonTextColor(buttonAssets.textColorLight);

        return this;
    }

    public DecorationContextMenuItem MakeOutlineButton(string buttonText, UnityEngine.Events.UnityAction action)
    {
        SetButtonActive(true)
            .SetButtonSprite(buttonAssets.buttonLineSprite)
            .SetButtonText(buttonText)
            .SetButtonAction(action)
            .SetButtonTextColor(buttonAssets.textColorDark);

        return this;
    }
    #region Graphics

    #region Background
    public DecorationContextMenuItem ShowBackground()
    {
        background.enabled = true;
        return this;
    }

    public DecorationContextMenuItem HideBackground()
    {
        background.enabled = false;
        return this;
    }

    public DecorationContextMenuItem SetBackgroundSprite(Sprite background)
    {
        this.background.sprite = background;
        return this;
    }

    public DecorationContextMenuItem SetBackgroundColor(Color color)
    {
        background.color = color;
        return this;
    }
    #endregion

    #region Upper Title
    public DecorationContextMenuItem SetUpperTitleText(string text)
    {
        upperTitle.text = text;
        return this;
    }

    public DecorationContextMenuItem ShowUpperTitle()
    {
        upperTitle.gameObject.SetActive(true);
        return this;
    }

    public DecorationContextMenuItem HideUpperTitle()
    {
        upperTitle.gameObject.SetActive(false);
        return this;
    }

    #endregion

    #region Subtitle

    public DecorationContextMenuItem SetSubtitleText(string text)
    {
        subtitle.text = text;
        return this;
    }

    public DecorationContextMenuItem ShowSubtitle()
    {
        subtitle.gameObject.SetActive(true);
        return this;
    }

    public DecorationContextMenuItem HideSubtitle()
    {
        subtitle.gameObject.SetActive(false);
        return this;
    }

    #endregion

    #region Currency
    public DecorationContextMenuItem ShowCurrencyText()
    {
        currencyButtonParent.gameObject.SetActive(true);
        return this;
    }

    public DecorationContextMenuItem HideCurrencyText()
    {
        currencyButtonParent.gameObject.SetActive(false);
        return this;
    }

    public DecorationContextMenuItem SetCurrencyText(string text)
    {
        currencyText.text = text;
        return this;
    }
    #endregion

    #region Decoration Applied

    public DecorationContextMenuItem ShowDecorationAppliedMessage()
    {
        decorationAppliedTextParent.gameObject.SetActive(true);
        return this;
    }

    public DecorationContextMenuItem HideDecorationAppliedMessage()
    {
        decorationAppliedTextParent.gameObject.SetActive(false);
        return this;
    }

    #endregion

    #region Thumbnail
    public DecorationContextMenuItem SetThumbnailSprite(Sprite thumbnail)
    {
        // One sprite feeds both the small and the big thumbnail; ShowSmallThumbnail or
        // ShowBigThumbnail decides which one is visible.
        this.thumbnail.sprite = bigThumbnail.sprite = thumbnail;
        return this;
    }

    public DecorationContextMenuItem HighlightSmallThumbnail()
    {
        thumbnailSelectedFrame.enabled = true;
        return this;
    }

    public DecorationContextMenuItem UnhighlightSmallThumbnail()
    {
        thumbnailSelectedFrame.enabled = false;
        return this;
    }

    public DecorationContextMenuItem ShowBigThumbnail()
    {
        bigThumbnail.gameObject.SetActive(true);
        thumbnailSelectedFrame.gameObject.SetActive(false);
        return this;
    }

    /// <summary>
    /// The small thumbnail is shown by activating its frame's GameObject and the big one is hidden,
    /// so this and ShowBigThumbnail are mutually exclusive.
    /// </summary>
    public DecorationContextMenuItem ShowSmallThumbnail()
    {
        bigThumbnail.gameObject.SetActive(false);
        thumbnailSelectedFrame.gameObject.SetActive(true);
        return this;
    }

    public DecorationContextMenuItem HideAllThumbnails()
    {
        bigThumbnail.gameObject.SetActive(false);
        thumbnailSelectedFrame.gameObject.SetActive(false);
        return this;
    }

    /// <summary>
    /// Earlier forwarders are cleared before one is added, so repeated calls never stack listeners.
    /// The forwarder looks up the action button's listeners at click time, so it follows later
    /// changes to the action.
    /// </summary>
    public DecorationContextMenuItem ToggleSmallThumbnailButton(bool interactable)
    {
        thumbnailButton.interactable = interactable;

        thumbnailButton.onClick.RemoveAllListeners();
        if (interactable)
        {
            thumbnailButton.onClick.AddListener(delegate { actionButton.onClick?.Invoke(); });
        }
        return this;
    }

    /// <summary>
    /// Same forwarding as the small thumbnail button, for the big thumbnail that the catalog panel
    /// uses.
    /// </summary>
    public DecorationContextMenuItem ToggleBigThumbnailButton(bool interactable)
    {
        bigThumbnailButton.interactable = interactable;

        bigThumbnailButton.onClick.RemoveAllListeners();
        if (interactable)
        {
            bigThumbnailButton.onClick.AddListener(delegate { actionButton.onClick?.Invoke(); });
        }
        return this;
    }
    #endregion

    #region Action Button

    public DecorationContextMenuItem SetButtonText(string text)
    {
        actionButtonText.text = text;
        return this;
    }

    public DecorationContextMenuItem RemoveButtonAction()
    {
        actionButton.onClick.RemoveAllListeners();
        return this;
    }

    public DecorationContextMenuItem SetButtonAction(UnityEngine.Events.UnityAction action)
    {
        // Adds to any existing listeners; RemoveButtonAction is what clears them.
        actionButton.onClick.AddListener(action);
        return this;
    }

    public DecorationContextMenuItem SetButtonSprite(Sprite sprite)
    {
        actionButtonImage.sprite = sprite;
        return this;
    }

    public DecorationContextMenuItem SetButtonTextColor(Color color)
    {
        actionButtonText.color = color;
        return this;
    }

    public DecorationContextMenuItem SetButtonActive(bool active)
    {
        // This hides the whole button object, but a thumbnail forwarder still invokes its onClick
        // listeners directly.
        actionButton.gameObject.SetActive(active);
        return this;
    }

    #endregion

    #endregion
}
