/*
 * Shows loading progress on a slider and a percentage label; setting CurrentValue updates both
 * together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
    public Slider slider;
    public TextMeshProUGUI displayText;

    private float currentValue;

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = value;
            slider.value = currentValue;
            // The label uses slider.value after the slider applies its range, e.g. 0.4567 shows as
            // 45.67%.
            this.displayText.text = (slider.value * 100).ToString("0.00") + "%";
        }
    }

    private void Start()
    {
        // Starts the bar and label at zero.
        CurrentValue = 0;
    }
}
