/*
 * Asset that pairs a game controller prefab with its price, created from the Unity asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GamePreset", menuName = "Game Preset")]
public class GamePreset : ScriptableObject
{
    public Price price;
    public BaseGameController gamePrefab;
}
