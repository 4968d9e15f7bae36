/*
 * Base enemy that keeps a state and raises an event when it changes, mirrors itself horizontally
 * by negating its X scale, and records whether it is touching an object tagged Player.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public event System.Action<EnemyState> OnStateChanged = delegate { };
    public EnemyState currentState {get; protected set;}

    protected bool playerHere;
    protected bool canFlip = true;

    protected void SetState(EnemyState state)
    {
        // Setting the same state again does nothing, so subscribers hear only real changes.
        if (currentState == state)
        {
            return;
        }

        currentState = state;
        OnStateChanged(state);
    }

    protected void Flip()
    {
        FlipImmideatly();
    }

    protected void FlipImmideatly()
    {
        Vector3 scale = transform.localScale;
        // Negating the X scale also mirrors all children; flipping twice restores the original
        // facing.
        scale.x = -scale.x;
        transform.localScale = scale;
    }

    IEnumerator FlipReset()
    {
        yield return new WaitForSeconds(0.5f);
        canFlip = true;
    }

    void OnCollisionEnter2D(Collision2D other) 
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerHere = true;
        }
    }

    void OnCollisionExit2D(Collision2D other) 
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerHere = false;
        }
    }
}
