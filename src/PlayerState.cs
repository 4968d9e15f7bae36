/// <summary>
/// The player's movement states, from standing through jumps and falls to sliding.
/// </summary>
public enum PlayerState
{
    Standing,
    Running,
    Jumping,
    SecondJumping,
    WallJumping,
    Falling,
    Sliding
}
