/*
 * Simulates a rectangle of water whose top edge is a row of spring-driven nodes drawn as a
 * generated mesh. Rebuild sizes the per-node arrays, builds a two-row strip mesh, adds a
 * MeshFilter and MeshRenderer if missing, and fits the BoxCollider2D to width and height. Each
 * FixedUpdate pulls every node toward the rest height, spreads height differences to neighbours
 * and copies the heights into the mesh's top vertices. Colliders entering, staying in or leaving
 * the trigger kick the nearest node through MakeWave.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[ExecuteInEditMode]
public class Water2D : MonoBehaviour
{
	public float nodeSpacing = 0.1f;

	public float width = 2f;
	public float height = 1f;

	public float springconstant = 0.02f;
	public float damping = 0.04f;
	public float spread = 0.05f;

	public float collisionForce = 0.5f;
	public float stayForce = 0.05f;

    public float endsDamp = 16;

    /// <summary>
    /// The horizontal shift ahead of a moving body used by OnTriggerStay2D.
    /// </summary>
    private float waveOffset = 0.5f;

    public Material waterMaterial;

	/// <summary>
	/// The local-space range that node heights are clamped to in the spring pass.
	/// </summary>
	public float min = 0.25f;
	public float max = 1.0f;

	/// <summary>
	/// Scratch per-node deltas, filled and used within one FixedUpdate.
	/// </summary>
	private float[] leftDeltas;
	private float[] rightDeltas;

	[HideInInspector] [SerializeField] private int countOfNodes;

	[SerializeField] private Mesh mesh;

	/// <summary>
	/// Index i matches top-row mesh vertex i; the arrays are sized by Rebuild and filled by
	/// BuildMesh.
	/// </summary>
	[HideInInspector] [SerializeField] private float[] xpositions;
	[HideInInspector] [SerializeField] private float[] ypositions;
	[HideInInspector] [SerializeField] private float[] velocities;
	[HideInInspector] [SerializeField] private float[] accelerations;

	private BoxCollider2D collider2D;

	private void Awake()
	{
		Rebuild();
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < xpositions.Length; i++)
		{
			// The rest height is height/2, the top edge of the centred mesh. With height 1, y =
			// 0.6 and v = 0, the force is 0.02 * 0.1 = 0.002, giving an acceleration of -0.002.
			var distanceToTop = (ypositions[i] - height / 2);
			var velocityDampling = (velocities[i] * damping);

			float force = springconstant * distanceToTop + velocityDampling;
			accelerations[i] = -force;

			// Position moves by the old velocity before the velocity takes this step's
			// acceleration.
			ypositions[i] += velocities[i];
			velocities[i] += accelerations[i];
			ypositions[i] = Mathf.Clamp(ypositions[i], min, max);
		}

		// Neighbour velocities change here, but heights change only in the next loop, so every
		// delta comes from the same height snapshot.
		for (int i = 0; i < xpositions.Length; i++)
		{
			if (i > 0)
			{
				leftDeltas[i] = spread * (ypositions[i] - ypositions[i - 1]);
				velocities[i - 1] += leftDeltas[i];
			}
			if (i < xpositions.Length - 1)
			{
				rightDeltas[i] = spread * (ypositions[i] - ypositions[i + 1]);
				velocities[i + 1] += rightDeltas[i];
			}
		}

		for (int i = 0; i < xpositions.Length; i++)
		{
			if (i > 0)
			{
				ypositions[i - 1] += leftDeltas[i];
			}
			if (i < xpositions.Length - 1)
			{
				ypositions[i + 1] += rightDeltas[i];
			}
		}

		UpdateMesh();
	}

	public void Rebuild()
	{
		// For example, width 2 and spacing 0.1 give 21 nodes, one at each end.
		countOfNodes = Mathf.RoundToInt(width / nodeSpacing) + 1;
		xpositions = new float[countOfNodes];
		ypositions = new float[countOfNodes];
		velocities = new float[countOfNodes];
		accelerations = new float[countOfNodes];
		leftDeltas = new float[countOfNodes];
		rightDeltas = new float[countOfNodes];

		BuildMesh();

		var filter = gameObject.GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		filter.mesh = mesh;

		var renderer = gameObject.GetComponent<MeshRenderer>();
		if (renderer == null)
			renderer = gameObject.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = waterMaterial;

		collider2D = GetComponent<BoxCollider2D>();
		collider2D.size = new Vector2(width, height);
	}

	private void UpdateMesh()
	{
		// Only the first countOfNodes vertices, the top row, move; the bottom row keeps its built
		// position.
		var vertices = mesh.vertices;
		for (int i = 0; i < countOfNodes; i++)
		{
			vertices[i] = new Vector3(xpositions[i], ypositions[i], vertices[i].z);
		}
		mesh.vertices = vertices;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		// Entering pushes the nearest node down and leaving pushes it up by the same amount.
		MakeWave(other.transform.position, -collisionForce);
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		var body = other.GetComponent<Rigidbody2D>();
		if (body == null)
		  return;

		// Bodies moving slower than 0.25 horizontally make no ripple while inside.
		if (Mathf.Abs(body.velocity.x) < 0.25f)
			return;

		var pivot = other.transform.position;
		// The ripple is placed waveOffset ahead of the body in its direction of travel.
		pivot.x += body.velocity.x > 0 ? waveOffset : -waveOffset; 
		MakeWave(pivot, stayForce);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		MakeWave(other.transform.position, collisionForce);
	}

	public void MakeWave(Vector3 worldPosition, float strenth)
	{
		// The nearest node is chosen by local x only, and ties keep the lower index.
		worldPosition = transform.InverseTransformPoint(worldPosition);
		var vertices = mesh.vertices;

		int offsetIndex = -1;

		float offset = float.MaxValue;

		for (int i = 0; i < countOfNodes; i++)
		{
			var current = Mathf.Abs(vertices[i].x - worldPosition.x);
			if (current < offset)
			{
				offset = current;
				offsetIndex = i;
			}
		}

		velocities[offsetIndex] += strenth;
	}

	private void BuildMesh()
	{
		mesh = new Mesh();

		int triangleCount = (countOfNodes - 1) * 6;
		int verticesCount = countOfNodes * 2;

		Vector3[] vertices = new Vector3[verticesCount];

		float offset = 0;
		var halfOfSize = new Vector3(width, height) / 2;
		var uvs = new Vector2[verticesCount];

		for (int i = 0; i < countOfNodes; i++)
		{
			// Top-row vertex i sits at y = height/2 and its bottom partner i + countOfNodes at
			// -height/2, with x starting at -width/2 and stepping by nodeSpacing.
			vertices[i] = new Vector3(offset, height) - halfOfSize;
			vertices[i + countOfNodes] = new Vector3(offset, 0) - halfOfSize;

			xpositions[i] = vertices[i].x;
			ypositions[i] = vertices[i].y;
			accelerations[i] = 0;
			velocities[i] = 0;

			// Dividing u by height makes the texture repeat once per height unit across the strip.
			uvs[i] = new Vector2(offset / height, 1);
			uvs[i + countOfNodes] = new Vector2(offset / height, 0);

			offset += nodeSpacing;
		}

		int[] triangles = new int[triangleCount];
		for (int i = 0; i < countOfNodes - 1; i++)
		{
			int position = i * 6;

			// Each gap between columns gets two triangles: top i, top i+1, bottom i+1, then bottom
			// i, top i, bottom i+1.
			triangles[position] = i;
			triangles[position + 1] = i + 1;
			triangles[position + 2] = i + 1 + countOfNodes;

			triangles[position + 3] = i + countOfNodes;
			triangles[position + 4] = i;
			triangles[position + 5] = i + 1 + countOfNodes;
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	private void Reset()
	{
	  Rebuild();
	}

	[ContextMenu("Rebuild")]
	public void AutoUpdate()
	{
		Rebuild();
	}
}
