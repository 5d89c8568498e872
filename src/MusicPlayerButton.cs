/*
 * Forwards a UI click to the shared MusicPlayer instance to show or hide its panel.
 */
using UnityEngine;

public class MusicPlayerButton : MonoBehaviour
{
    public void onClick()
    {
        MusicPlayer.instance.ToggleMusicPlayerUI();
    }
}
