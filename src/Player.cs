/*
 * Turns directional and jump input into Rigidbody2D velocity using the contact flags that
 * Controller2D records each physics step. FixedUpdate eases horizontal speed toward input times
 * moveVelocity, with a timing that depends on ground, air or wall contact. It also applies wall
 * sliding while control is not suspended and derives a state that is broadcast through
 * onStateChanged and onDirectionChanged. Jump calls pick a wall jump, a ground jump or a single
 * air jump from the same flags. Shock suspends wall handling and wall jumps for shockTime seconds.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (Controller2D))]
[RequireComponent(typeof (Rigidbody2D))]
public class Player: MonoBehaviour
{
    #region Fields
    public float maxJumpVelocity = 20.5f;

    public float minJumpVelocity = 15;

    public float moveVelocity = 6;

    public Vector2 wallJumpClimb;
    public Vector2 wallJumpOff;
    public Vector2 wallLeap;

    public float accelerationTimeAirborne = .2f;

    public float accelerationTimeGrounded = .1f;

    public float wallSlideVelocity = 3;

    public float wallStickTime = .25f;

    public float shockTime = .5f;

    private float timeToWallUnstick;

    private float velocityXSmoothing;

    private Controller2D controller;
    private new Rigidbody2D rigidbody2D;

    private bool secondJump;

    private Vector2 directionalInput;

    public bool fullControl = true;
    #endregion

    public PlayerState state = PlayerState.Standing;
    public bool wallSliding;
    int wallDirX;
    public Action<PlayerState, PlayerState> onStateChanged;

    public Action<int> onDirectionChanged;
    int direction;

    void Awake()
    {
        controller = GetComponent<Controller2D>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        // Touching the ground or either wall re-arms the single air jump.
        if (controller.collisions.below || controller.collisions.left || controller.collisions.right)
        {
            secondJump = false;
        }

        if (controller.collisions.left || controller.collisions.right)
        {
            // A smooth time of zero makes the change immediate while the player is pressed against
            // a wall.
            SetHorizontalVelocity(CalculateVelocity(0f));
        }
        else if (controller.collisions.below)
        {
            SetHorizontalVelocity(CalculateVelocity(accelerationTimeGrounded));
        }
        else
        {
            SetHorizontalVelocity(CalculateVelocity(accelerationTimeAirborne));
        }

        if (fullControl)
        {
            HandleWallSliding();
        }

        // Rising while airborne matches neither branch, so a jump state set by OnJumpInputDown
        // stays until landing, falling or sliding.
        if (controller.collisions.below && rigidbody2D.velocity.y > -.1f)
        {
            if (directionalInput.x != 0)
            {
                ChangeState(PlayerState.Running);
            }
            else
            {
                ChangeState(PlayerState.Standing);
            }
        }
        else if (rigidbody2D.velocity.y < -.1f && !controller.collisions.left && !controller.collisions.right)
        {
            ChangeState(PlayerState.Falling);
        }
          
        // ChangeDirection ignores a faceDir of zero.
        ChangeDirection(controller.collisions.faceDir);
    }

    public void SetDirectionalInput(Vector2 input)
    {
        directionalInput = input;
    }

    public void OnJumpInputDown()
    {
        if (fullControl && !controller.collisions.below && (controller.collisions.left || controller.collisions.right))
        {
            // wallDirX is -1 for a wall on the left. Holding toward the wall climbs, no input
            // jumps off, and holding away leaps. For example, a left wall with input -1 gives an x
            // velocity of +wallJumpClimb.x, pushing away from the wall.
            if (wallDirX == directionalInput.x)
            {
                SetFullVelocity(-wallDirX * wallJumpClimb.x, wallJumpClimb.y);
            }
            else if (directionalInput.x == 0)
            {
                SetFullVelocity(-wallDirX * wallJumpOff.x, wallJumpOff.y);
            }
            else
            {
                SetFullVelocity(-wallDirX * wallLeap.x, wallLeap.y);
            }

            // Flipping faceDir here aims the controller's horizontal probes away from the wall
            // from the next step on.
            controller.collisions.faceDir = -controller.collisions.faceDir;
            ChangeDirection(controller.collisions.faceDir);
            ChangeState(PlayerState.WallJumping);
        }
        else if (controller.collisions.below)
        {
            SetVerticalVelocity(maxJumpVelocity);

            if (Mathf.Abs(rigidbody2D.velocity.x) > 0.5f)
            {
                // Forced, so that jumping again from the same state still fires onStateChanged.
                ChangeState(PlayerState.SecondJumping, true);
            }
            else
            {
                ChangeState(PlayerState.Jumping, true);
            }
        }

        // The flags still reflect the last physics step, so this block is skipped in the same call
        // as a ground or wall jump and only runs when airborne and clear of walls.
        if (!secondJump && !controller.collisions.below && !controller.collisions.left && !controller.collisions.right)
        {
            SetVerticalVelocity(maxJumpVelocity);
            secondJump = true;

            if (Mathf.Abs(directionalInput.x) > 0f)
            {
                ChangeState(PlayerState.SecondJumping, true);
            }
            else
            {
                ChangeState(PlayerState.Jumping, true);
            }
        }
    }

    public void OnJumpInputUp()
    {
        // Releasing jump early caps upward speed for a shorter jump. For example, 18 drops to 15
        // with the defaults, while speeds at or below minJumpVelocity are left alone.
        if (rigidbody2D.velocity.y > minJumpVelocity)
        {
            SetVerticalVelocity(minJumpVelocity);
        }
    }

    void HandleWallSliding()
    {
        // Any case without a left contact, including no wall at all, counts as a right wall.
        wallDirX = (controller.collisions.left) ? -1 : 1;
        wallSliding = false;

        if ((controller.collisions.left || controller.collisions.right) && !controller.collisions.below)
        {
            if (rigidbody2D.velocity.y < 0)
            {
                wallSliding = true;

                // Caps the fall speed on a wall; for example, -5 becomes -3 with the default.
                if (rigidbody2D.velocity.y < -wallSlideVelocity)
                {
                    SetVerticalVelocity(-wallSlideVelocity);
                }

                // timeToWallUnstick starts at 0, so the first sliding step only arms it. Later
                // steps hold horizontal velocity at zero and count down only while input points
                // away from the wall, which takes 0.25 s of pushing with the defaults. When the
                // timer runs out, one step lets the eased x velocity through while it is re-armed.
                if (timeToWallUnstick > 0)
                {
                    velocityXSmoothing = 0;
                    SetHorizontalVelocity(0);

                    if (directionalInput.x != wallDirX && directionalInput.x != 0)
                    {
                        timeToWallUnstick -= Time.deltaTime;
                    }
                    else
                    {
                        timeToWallUnstick = wallStickTime;
                    }
                }
                else
                {
                    timeToWallUnstick = wallStickTime;
                }

                ChangeState(PlayerState.Sliding);
            }
        }
    }

    void SetFullVelocity(float x, float y)
    {
        Vector2 v = rigidbody2D.velocity;
        v.x = x;
        v.y = y;
        rigidbody2D.velocity = v;
    }

    void SetHorizontalVelocity(float x)
    {
        Vector2 v = rigidbody2D.velocity;
        v.x = x;
        rigidbody2D.velocity = v;
    }

    void SetVerticalVelocity(float y)
    {
        Vector2 v = rigidbody2D.velocity;
        v.y = y;
        rigidbody2D.velocity = v;
    }

    float CalculateVelocity(float acceleration)
    {
        float targetVelocityX = directionalInput.x * moveVelocity;
        return Mathf.SmoothDamp(rigidbody2D.velocity.x, targetVelocityX, ref velocityXSmoothing, acceleration);
    }

    public void Shock()
    {
        fullControl = false;
        // Cancelling first makes a repeated shock restart the full shockTime instead of ending
        // early.
        CancelInvoke("ResetShock");
        Invoke("ResetShock", shockTime);
    }

    void ResetShock()
    {
        fullControl = true;
    }

    public void ChangeState(PlayerState nextState, bool forcibly = false)
    {
        PlayerState lastState = state;

        // Same-state requests are dropped unless forced; listeners receive the previous state and
        // the new one.
        if (state == nextState && !forcibly)
        {
            return;
        }

        state = nextState;

        if (onStateChanged != null)
        {
            onStateChanged.Invoke(lastState, nextState);
        }
    }

    public void ChangeDirection(int direct, bool forcibly = false)
    {
        if (direction == direct && !forcibly)
        {
            return;
        }

        // Zero is never stored or broadcast, even when forced.
        if (direct == 0)
        {
            return;
        }

        direction = direct;

        if (onDirectionChanged != null)
        {
            onDirectionChanged.Invoke(direct);
        }
    }

    public void Reset()
    {
        // Forcing both calls makes listeners refresh even when the player is already standing and
        // facing right.
        ChangeState(PlayerState.Standing, true);
        ChangeDirection(1, true);
    }
}
