/*
 * Broadcasts the level-ended event whenever any collider enters this trigger.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Exit : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		Messenger.Invoke(Events.OnLevelEnded);
	}
}
