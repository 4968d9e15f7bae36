/*
 * Draws the assigned RenderTexture once at startup into an empty rectangle; Update does nothing.
 */
using UnityEngine;

public class Blood : MonoBehaviour 
{
    [SerializeField] private RenderTexture texture;

    void Start()
    {
        Graphics.DrawTexture(new Rect(), texture);
    }

    void Update () 
    {
        
    }

}
