/*
 * Destroys its own GameObject once the serialized delay in seconds has passed.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour 
{
	[SerializeField] private float delay;

    void Start () 
    {
       Destroy(gameObject, delay); 
    }
}
