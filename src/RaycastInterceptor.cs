/*
 * UI Graphic whose material is just a stored, settable property.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastInterceptor : Graphic
{
    public override Material material { get; set; }
}
