/*
 * Forwards left, right and down arrow presses to InputController's handlers, checking each key
 * separately so several can fire in one frame.
 */
using UnityEngine;

public class StandaloneInputController : InputController
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnLeft();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnRight();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            OnDown();
        }
    }
}
