/*
 * Mirrors Player's state and facing onto a Spine skeleton in a child object. Event handlers
 * subscribed in Start choose a track-0 animation for each state, using the _Item variant whenever
 * Hands holds something. A change of hands replays the last state so that the variant switches at
 * once. Facing changes are only recorded by their handler and then applied to the transform's
 * scale in the next Update.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[RequireComponent(typeof(Hands))]
[RequireComponent(typeof(Player))]
public class PlayerAnimation : MonoBehaviour
{
    Player player;
    Hands hands;

    bool stateChanged = false;

    bool directionChanged = false;
    int direction;

    PlayerState lastState;
    PlayerState nextState;

    SkeletonAnimation anim;

    void Awake()
    {
        hands = GetComponent<Hands>();

        player = GetComponent<Player>();
        anim = this.GetRequiredComponentInChildren<SkeletonAnimation>();
    }

    void Start()
    {
        // Subscribed in Start, after the Awake calls of the components on this object have run.
        player.onStateChanged += OnStateChanged;
        player.onDirectionChanged += OnDirectionChanged;

        hands.OnHandsChanged += OnHandsChanged;
    }
      
    void Update()
    {
        if (directionChanged)
        {
            // Overwrites the x scale with the direction. For example, -1 mirrors the object and
            // all its children, and any other x magnitude is lost.
            transform.localScale = new Vector3(direction, transform.localScale.y, transform.localScale.z);
            directionChanged = false;
        }

        if (stateChanged)
        {
            stateChanged = false;
        } 
    }

    void OnHandsChanged(bool hasItem, ItemType type)
    {
        if (!hasItem)
        {
            if (type == ItemType.Throwable)
            {
                // Track 1 plays over the track-0 movement animation, so the throw does not
                // interrupt it.
                anim.state.SetAnimation(1, "Throw_Item", false);
            }
        }

        // Replays the stored state so that the plain or _Item variant matches the new contents of
        // the hands.
        OnStateChanged(lastState, nextState);
    }

    void OnStateChanged(PlayerState last, PlayerState next)
    {
        lastState = last;
        nextState = next;

        switch (nextState)
        {
            case PlayerState.Standing:
                // Plays the stop animation once, then queues the looping idle with a 0.25 delay.
                anim.state.SetAnimation(0, hands.hasItem ? "StopRun_Item" : "StopRun", false);
                anim.state.AddAnimation(0, hands.hasItem ? "Edle_Item" : "Edle", true, 0.25f);
            break;
            case PlayerState.Falling:
                anim.state.SetAnimation(0, hands.hasItem ? "Fall_Item" : "Fall", true);
                break;
            case PlayerState.Jumping:
                anim.state.SetAnimation(0, hands.hasItem ? "Jump_Item" : "Jump", false);
                break;
            case PlayerState.WallJumping:
                anim.state.SetAnimation(0, hands.hasItem ? "WallJump_Item" : "WallJump", false);
                break;
            case PlayerState.SecondJumping:
                anim.state.SetAnimation(0, hands.hasItem ? "SecondJump_Item" : "SecondJump", false);
                break;
            case PlayerState.Sliding:
                anim.state.SetAnimation(0, hands.hasItem ? "Slide_Item": "Slide", true);
                break;
            case PlayerState.Running:
                anim.state.SetAnimation(0, hands.hasItem ? "Run_Item" : "Run", true);
                break;
        }

        stateChanged = true;
    }

    void OnDirectionChanged(int dir)
    {
        direction = dir;
        directionChanged = true;
    }
}
