/// <summary>
/// Messenger event names; handlers and callers use these values, which are sent by their names.
/// </summary>
public enum Events
{
    OnCoinCollected,
    OnSettingsUpdated,
    OnEnemyDied,
    OnLevelEnded,
    OnPlayerDied,
    OnPlayerRespawned,
    OnUIUpdated,
    OnPlayerSkinSelected
}
