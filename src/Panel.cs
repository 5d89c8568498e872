/*
 * Toggle-driven panel: turning showToggle on activates content and turning it off deactivates it,
 * with Show and Hide overridable by subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel : MonoBehaviour
{
    [SerializeField]
    private Toggle showToggle = default;
    [SerializeField]
    private Button[] hideButtons = default;
    [SerializeField]
    protected GameObject content = default;

    protected virtual void Show()
    {
        content.SetActive(true);
    }

    protected virtual void Hide()
    {
        content.SetActive(false);
    }

    private void OnOptionsToggleClick(bool value)
    {
        if (value)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    protected virtual void Awake()
    {
        showToggle.onValueChanged.AddListener(OnOptionsToggleClick);

        for (int i = 0; i < hideButtons.Length; i++)
        {
            hideButtons[i].onClick.AddListener(() =>
            {
                // Hide buttons only switch the toggle off, so hiding goes through
                // OnOptionsToggleClick and the toggle stays in step with the panel.
                showToggle.isOn = false;
            });
        }
    }
}
