/// <summary>
/// Classifies a sound as music or a sound effect.
/// </summary>
public enum SoundType
{
    MUSIC,
    SFX
}
