/*
 * Builds a laser effect between two points under the given root: a line renderer for the beam, an
 * end-point particle effect at each end, and a sparkle effect centered on the segment whose shape
 * radius and emission rate scale with the segment's length.
 */
using UnityEngine;

public class BombConnector : MonoBehaviour
{
    [SerializeField] private ParticleSystem pointEndsPrefab;
    [SerializeField] private ParticleSystem sparklesPrefab;

    [SerializeField] private LineRenderer laserBodyPrefab;

    public void Connect(Vector3 start, Vector3 end, Transform root)
    {
        LineRenderer connection = Instantiate(laserBodyPrefab, root);
        connection.positionCount = 2;
        connection.SetPosition(0, start);
        connection.SetPosition(1, end);

        ParticleSystem startSparkle = Instantiate(pointEndsPrefab, root);
        ParticleSystem endSparkle = Instantiate(pointEndsPrefab, root);
        ParticleSystem sparkles = Instantiate(sparklesPrefab, root);

        startSparkle.transform.position = start;
        endSparkle.transform.position = end;

        sparkles.transform.position = (start + end) / 2.0f;
        Vector3 normal = (start - end).normalized;
        // The up vector is the segment direction turned by 90 degrees, e.g. (1,0) gives (0,-1), so
        // with forward along +Z the emitter's local X axis lies along the segment line.
        sparkles.transform.LookAt(sparkles.transform.position + Vector3.forward, new Vector2(normal.y, -normal.x));

        var shape = sparkles.shape;
        float sizeMagnitude = Vector3.Distance(start, end);
        shape.radius = sizeMagnitude / 2.0f;

        var emission = sparkles.emission;
        // A zero-length segment keeps the prefab's own rate; otherwise the rate is ten particles
        // per second per unit of length, e.g. length 3 gives 30.
        emission.rateOverTime = sizeMagnitude > 0 ? sizeMagnitude * 10.0f : emission.rateOverTime;
    }
}
