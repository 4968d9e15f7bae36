/*
 * Data asset from the Presets/Distortion menu holding four float values, with no logic.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Presets/Distortion")]
public class DistortionSettings : ScriptableObject
{
    public float lensK;
    public float lensKcube;
    public float aberrationIntensity;
    public float vignetteIntensity;
}
