/*
 * Shows the linked floating panel when any 2D collider enters this trigger and hides it when one
 * leaves.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class FloatingPanelTrigger : MonoBehaviour
{
    [SerializeField] private FloatingPanel floatingPanel = default;

    private void OnTriggerEnter2D(Collider2D other)
    {
        floatingPanel.Show();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        floatingPanel.Hide();
    }
}
