/*
 * Empty abstract MonoBehaviour that only gives derived components a shared base type.
 */
using UnityEngine;

public abstract class BulletBase : MonoBehaviour 
{
}
