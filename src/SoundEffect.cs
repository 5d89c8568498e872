/// <summary>
/// Sound effects, in the order of SoundEffectsComponent.clips.
/// </summary>
public enum SoundEffect { Loss }
