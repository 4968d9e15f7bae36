/// <summary>
/// Energy hits shock the player; normal ones only take health.
/// </summary>
public enum DamageType
{
    Normal,
    Energy
}
