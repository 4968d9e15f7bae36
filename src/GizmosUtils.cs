using UnityEngine;

public static class GizmosUtils
{
	/// <summary>
	/// Draws the text.
	/// </summary>
	/// <param name="guiSkin">The GUI skin that should be used.</param>
	/// <param name="text">Text.</param>
	/// <param name="position">Position.</param>
	/// <param name="color">The color (optional).</param>
	/// <param name="fontSize">Font size.</param>
	/// <param name="yOffset">Y offset.</param>
	public static void DrawText(GUISkin guiSkin, string text, Vector3 position, Color? color = null, int fontSize = 8, float yOffset = 0)
	{
#if UNITY_EDITOR
		UnityEditor.Handles.color = Color.white;
        
		var restoreSkin = GUI.skin;
		if (guiSkin != null)
		{
			GUI.skin = guiSkin;
		}
        
		var restoreColor = new Color(1f, 1f, 1f, 1f);
		if (GUI.skin != null)
		{
			restoreColor = GUI.skin.GetStyle("Label").normal.textColor;
			GUI.skin.GetStyle("Label").normal.textColor = color ?? Color.white;
		}
        
		if (!string.IsNullOrEmpty(text))
		{
			var labelSize = UnityEditor.Handles.GetSceneView().camera.WorldToScreenPoint(position);
			labelSize.y = UnityEditor.Handles.GetSceneView().camera.pixelHeight - labelSize.y;
			GUI.Label(new Rect(labelSize.x - (text.Length * 4), labelSize.y + yOffset, text.Length * 10, 100), text);
		}
        
		if (GUI.skin != null)
		{
			GUI.skin.GetStyle("Label").normal.textColor = restoreColor;
		}
		GUI.skin = restoreSkin;
#endif
	}

    public static void DrawWireArc(Vector3 position, Vector3 normal, Vector3 from, float angle, float radius, Color? color)
    {
#if UNITY_EDITOR
        if (color != null)
        {
            UnityEditor.Handles.color = (Color) color;
        }

        UnityEditor.Handles.DrawWireArc(position, normal, from, angle, radius);
#endif
    }

    public static void DrawSolidArc(Vector3 position, Vector3 normal, Vector3 from, float angle, float radius, Color? color)
    {
#if UNITY_EDITOR
        if (color != null)
        {
            UnityEditor.Handles.color = (Color) color;
        }

        UnityEditor.Handles.DrawSolidArc(position, normal, from, angle, radius);
#endif
    }

    public static void DrawCubeWithOutline(Vector3 center, Vector3 size, Color color, float alpha, float outlineAlpha)
    {
        color.a = alpha;
        Gizmos.color = color;
        Gizmos.DrawCube(center, size);

        color.a = outlineAlpha;
        Gizmos.color = color;
        Gizmos.DrawWireCube(center, size);
    }
}
