/*
 * Reads raw CnControls axes and buttons each frame and forwards them to Player and Hands. Separate
 * jump press and release calls let Player shorten a jump.
 */
using CnControls;
using System;
using UnityEngine;

[RequireComponent(typeof(Player))]
[RequireComponent(typeof(Hands))]
public class PlayerInput : MonoBehaviour
{
    private Player player;
    private Hands hands;

    private Vector2 directionalInput;

    void Start()
    {
        player = GetComponent<Player>();
        hands = GetComponent<Hands>();
    }

    void Update()
    {
        // Raw axes are unsmoothed; Player does the easing.
        directionalInput = new Vector2(CnInputManager.GetAxisRaw("Horizontal"), CnInputManager.GetAxisRaw("Vertical"));
        player.SetDirectionalInput(directionalInput);

        if (CnInputManager.GetButtonDown("Jump"))
        {
            player.OnJumpInputDown();
        }

        if (CnInputManager.GetButtonUp("Jump"))
        {
            player.OnJumpInputUp();
        }

        if (CnInputManager.GetButtonDown("Hands"))
        {
            hands.Action();
        }
    }
}
