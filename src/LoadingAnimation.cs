/*
 * Animates an ellipsis by adding one dot to the text per interval up to numberOfDots, then
 * removing them one at a time back to none. The animation holds for one extra interval at each end
 * before reversing.
 */
using TMPro;
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    public TextMeshProUGUI loadingEllipsis;
    public int numberOfDots = 3;
    public float loadingSingularDotTime = 1f;
    private int currentNumberDots = 0;
    private bool dotsMovingForward = true;
    private int ellipsisAnimator = 0;
    /// <summary>
    /// Seconds gathered since the last dot change.
    /// </summary>
    private float time = 0f;

    public bool loaded = false;
    
    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        if (time >= loadingSingularDotTime)
        {
            if (shouldAddEllipsis())
            {
                AddEllipsis();
            } 
            else if (shouldRemoveEllipsis())
            {
                RemoveEllipsis();
            } 
            else
            {
                // Reached only at either end, costing one interval. E.g. with 3 dots and 1 s: dots
                // are added at 1, 2 and 3 s, the direction flips at 4 s, dots are removed at 5, 6
                // and 7 s, and it flips again at 8 s.
                dotsMovingForward = !dotsMovingForward;
            }
            
            // Reset to 0 rather than reduced by the interval, so the frame time past the threshold
            // is not carried over.
            time = 0;
        }
    }

    private void AddEllipsis()
    {
        this.loadingEllipsis.text = this.loadingEllipsis.text + ".";
        ++(this.currentNumberDots);
    }

    private void RemoveEllipsis()
    {
        // Removes the last character of the text, so the dots must sit at the end of the string.
        this.loadingEllipsis.text = this.loadingEllipsis.text.Substring(0,this.loadingEllipsis.text.Length-1);
        --(this.currentNumberDots);
    }

    private bool shouldAddEllipsis()
    {
        return (this.currentNumberDots < this.numberOfDots && this.dotsMovingForward);
    }

    private bool shouldRemoveEllipsis()
    {
        return (this.currentNumberDots > 0 && !this.dotsMovingForward);
    }
    
    
    
}
