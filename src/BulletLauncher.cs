using UnityEngine;
using System.Collections;

/// <summary>
/// Launches a copy of its bullet prefab and blocks further shots for reloadTime seconds.
/// </summary>
public class BulletLauncher : MonoBehaviour
{
    [SerializeField] private GameObject bulletPrefab;
    [SerializeField] public float reloadTime = 3;

    private bool canLaunch = true;

    public bool isReady
    {
        get { return canLaunch; }
    }

    private void OnEnable()
    {
        // Disabling stops the reload coroutine before it sets canLaunch back.
        canLaunch = true;
    }

    /// <summary>
    /// The bullet starts at this launcher's position and rotation under Root; null while
    /// reloading.
    /// </summary>
    public GameObject Launch()
    {
        if (!canLaunch) return null;

        GameObject bullet = Instantiate(bulletPrefab, transform.position, transform.rotation, Root.transform);
        StartCoroutine("Reload", reloadTime);
        return bullet;
    }

    private IEnumerator Reload(float time)
    {
        canLaunch = false;
        yield return new WaitForSeconds(time);
        canLaunch = true;
    }
}
