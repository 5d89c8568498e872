using UnityEngine;

/// <summary>
/// Base of the pastime games' controllers; GamePreset holds one as the game's prefab.
/// </summary>
public class BaseGameController : MonoBehaviour
{
}
