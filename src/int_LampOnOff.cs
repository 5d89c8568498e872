/*
 * Switches a lamp on or off. Start applies the inspector's lightOn value, and playEE flips it and
 * returns the new state: 1 for on, 0 for off.
 */
using UnityEngine;

public class int_LampOnOff : MonoBehaviour, IEEToggle
{
	public GameObject lightObject;

	public bool lightOn;
    private void Start()
    {
        int apply = 0;
        if (lightOn)
        {
            apply = 1;
        }
        ApplyCurrentState(apply);
    }
    public void ApplyCurrentState(int apply)
    {
        // Only 0 turns the light off; any other value turns it on.
        if (apply == 0)
        {
            lightObject.SetActive(false);
            lightOn = false;
        }
        else
        {
            lightObject.SetActive(true);
            lightOn = true;
        }
    }
    public int playEE()
    {
        lightOn = !lightOn;
        int state;
        if (!lightOn)
        {
            state = 0;
        }
        else
        {
            state = 1;
        }
        ApplyCurrentState(state);
        return state;
    }
}
