/*
 * Scales this RectTransform to smallSize when the screen is narrower than a 1.75 aspect ratio. The
 * check runs on Awake and on each call to UpdateRectTransformSize.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AspectRatioShrinkRectTransform : MonoBehaviour
{
    public void UpdateRectTransformSize()
    {
        float ratio = (float)Screen.width / Screen.height;
        // For example, 1920x1080 gives 1.78 and a scale of 1, while 1024x768 gives 1.33 and a
        // scale of smallSize.
        this.trans.localScale = Vector3.one * (ratio < 1.75f ? this.smallSize : 1f);
    }

    private void Awake()
    {
        this.trans = base.GetComponent<RectTransform>();
        this.UpdateRectTransformSize();
    }

    private void Start()
    {
    }

    private RectTransform trans;
    public float smallSize;
}
