/*
 * Runs a full-screen image effect, also in edit mode, that passes the camera image through a
 * shader. The shader gets the aberration and vignette strengths from the assigned settings; when
 * no shader is set, the image is copied unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Distortion : MonoBehaviour {
#region Variables
	public Shader distortionShader;
	public DistortionSettings distortionSettings;
	private Material curMaterial;
#endregion

#region Properties
	Material material {
		get {
			if (curMaterial == null) {
				curMaterial = new Material(distortionShader);
				// HideAndDontSave keeps the generated material out of the hierarchy and out of
				// saved scenes.
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
		}
	}
#endregion

    void Start () {
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
	}

	void OnRenderImage (RenderTexture srcText, RenderTexture destText) {
		if (distortionShader != null) {
			material.SetFloat("_AberrationIntensity", distortionSettings.aberrationIntensity);
			material.SetFloat("_VignetteIntensity", distortionSettings.vignetteIntensity);
			Graphics.Blit(srcText, destText, material);
		} else {
			Graphics.Blit(srcText, destText);
		}
	}

	void OnDisable() {
		if (curMaterial) {
			// The material is destroyed here and rebuilt by the property on the next render.
			DestroyImmediate(curMaterial);
		}
	}
}
