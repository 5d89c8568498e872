/*
 * Toggles a fireplace between lit and out, but shows flames and glow only once the int_fireplace
 * decoration is owned. Start applies the lit state. When the decoration is owned and no fade is
 * running, playEE fades to the other state over one second and returns 1 for lit or 0 for out.
 * Otherwise it returns the current state unchanged. isAnimating blocks further toggles until the
 * fade ends.
 */
using DG.Tweening;
using UnityEngine;

public class int_Fireplace : MonoBehaviour, IEEToggle
{
	public bool isActive;

	public bool isClean;

	public SpriteRenderer fire;

	public SpriteRenderer flames;

	public SpriteRenderer glow;

	public Sprite fireLit;

	public Sprite fireOff;

	private bool isAnimating;
    private void Start()
    {
        ApplyCurrentState(1);
    }
    /// <summary>
    /// Sets alphas instantly instead of fading. The fire sprite is swapped even when the decoration
    /// is not owned, but flame and glow alphas are then left as they are.
    /// </summary>
    public void ApplyCurrentState(int apply)
    {
        if (isFixed())
        {
            // Flames and glow show only in the lit state.
            float flameAlpha = apply == 1 ? 1f : 0f;
            fire.color = new Color(1f, 1f, 1f, 1f);
            flames.color = new Color(1f, 1f, 1f, flameAlpha);
            glow.color = new Color(1f, 1f, 1f, flameAlpha);
        }
        if (apply == 1)
        {
            fire.sprite = fireLit;
            isActive = true;
        }
        else
        {
            fire.sprite = fireOff;
            isActive = false;
        }
    }
    public int playEE()
    {
        if (!isAnimating && isFixed())
        {
            if (!isActive)
            {
                showEE();
                return 1;
            }
            hideEE();
            return 0;
        }
        if (isActive)
        {
            return 1;
        }
        return 0;
    }
    private void showEE()
    {
        flames.DOFade(1f, 1f);
        glow.DOFade(1f, 1f);
        // Only the completion of this fade clears isAnimating.
        flames.DOFade(1f, 1f).OnComplete(fireDoneAnimating);
        isActive = true;
        isAnimating = true;
    }
    private void hideEE()
    {
        flames.DOFade(0f, 1f);
        glow.DOFade(0f, 1f);
        flames.DOFade(0f, 1f).OnComplete(fireDoneAnimating);
        isActive = false;
        isAnimating = true;
    }
    private void fireDoneAnimating()
    {
        isAnimating = false;
    }
    private bool isFixed()
    {
        return SaveData.ownedDecorations.ContainsKey("int_fireplace");
    }
}
