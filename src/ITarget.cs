using UnityEngine;

/// <summary>
/// Something that can be given a target to follow, such as a homing missile.
/// </summary>
public interface ITarget
{
    Transform target { get; set; }
}
