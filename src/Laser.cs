/*
 * Feeds the LineRenderer's first two points to the LineDetector as its segment, and damages the
 * Rigidbody2D of each object the detector reports.
 */
using UnityEngine;

[RequireComponent(typeof(LineDetector))]
[RequireComponent(typeof(LineRenderer))]
[RequireComponent(typeof(DamageDealer))]
public class Laser : MonoBehaviour
{
	private LineDetector detector;
	private LineRenderer lineRenderer;
	private DamageDealer damageDealer;

	private void Awake()
	{
		detector = GetComponent<LineDetector>();
		lineRenderer = GetComponent<LineRenderer>();
		damageDealer = GetComponent<DamageDealer>();
	}

	private void Start ()
	{
		detector.OnTargetDetected += OnTargetDetected;
		// The endpoints are copied once, so later changes to the line do not move the detector.
		detector.Start = lineRenderer.GetPosition(0);
		detector.End = lineRenderer.GetPosition(1);
	}

	private void OnTargetDetected(GameObject target)
	{
		damageDealer.ApplyDamage(target.GetComponent<Rigidbody2D>());
	}
}
