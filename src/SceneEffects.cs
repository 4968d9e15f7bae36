/*
 * Each public method spawns one copy of its prefab at the given position with no rotation, as a
 * child of Root's transform; the copies are neither kept nor returned.
 */
using UnityEngine;

/// <summary>
/// Places effect copies under Root; the effect prefabs remove themselves with AutoDestroy.
/// </summary>
public class SceneEffects : SceneSingleton<SceneEffects>
{
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject explosionPrefab;
    [SerializeField] private GameObject bigExplosionPrefab;
    [SerializeField] private GameObject bloodPrefab;

    public void PlayCoin(Vector3 position)
    {
        Play(coinPrefab, position);
    }

    public void PlayExplosion(Vector3 position)
    {
        Play(explosionPrefab, position);
    }

    public void PlayBigExplosion(Vector3 position)
    {
        Play(bigExplosionPrefab, position);
    }

    public void PlayBlood(Vector3 position)
    {
        Play(bloodPrefab, position);
    }

    private void Play(GameObject prefab, Vector3 position)
    {
        // An unassigned prefab makes Instantiate throw, so each field must be set in the scene.
        Instantiate(prefab, position, Quaternion.identity, Root.transform);
    }
}
