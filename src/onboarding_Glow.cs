/*
 * A glow that starts hidden and is shown or hidden by calls to ShowGlow and HideGlow.
 */
using UnityEngine;

public class onboarding_Glow : MonoBehaviour
{
	private void Start()
	{
		base.gameObject.SetActive(false);
	}
    public void ShowGlow()
    {
        base.gameObject.SetActive(true);
    }
    public void HideGlow()
    {
        base.gameObject.SetActive(false);
    }
}
