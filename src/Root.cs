/*
 * Provides a shared scene Transform. The first access finds an existing Root, or creates a
 * GameObject named Root carrying one, and caches its transform.
 */
using UnityEngine;

public class Root : MonoBehaviour
{
    private static Transform _transform;

    public static Transform transform {

        get {
            if (_transform == null) {
                Root root = FindObjectOfType<Root>();

                if (root == null) {
                    GameObject rootGO = new GameObject("Root");
                    rootGO.AddComponent<Root>();

                    _transform = rootGO.transform;
                }
                else {
                    _transform = root.gameObject.transform;
                }
            }

            return _transform;
        }
    }

    void OnDestroy()
    {
        // Clearing the cache makes the next access search or create again rather than return a
        // destroyed object.
        _transform = null;
    }
}
