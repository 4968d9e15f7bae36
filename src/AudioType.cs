/// <summary>
/// Which global volume a registered audio source follows.
/// </summary>
public enum AudioType
{
    Music,
    Sound
}
