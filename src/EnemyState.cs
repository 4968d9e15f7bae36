/// <summary>
/// An enemy starts passive and turns active while it attacks or chases.
/// </summary>
public enum EnemyState
{
    Passive,
    Active
}
