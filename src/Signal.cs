/*
 * Shows detection state by colouring a sprite. A delayed miss is scheduled through Invoke, and
 * Detection cancels it, so a quick re-detection keeps the detection colour.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Signal : MonoBehaviour 
{
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private Color miss = Color.green;

	[SerializeField]
	private Color detection = Color.red;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void Miss()
	{
		spriteRenderer.color = miss;
	}

	public void Detection()
	{
		CancelInvoke("Miss");
		spriteRenderer.color = detection;
	}

	public void Miss(float delay)
	{
		Invoke("Miss", delay);
	}
}
