using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//  A basic script that generates a rope between chunks that each have a rigidbody 2D
//  (And to which you can also then add whatever you want, colliders, etc)
//  This doesn't exactly work like the normal rope segment system in Unity due to needing to have it built in a specific way
[ExecuteInEditMode, RequireComponent(typeof(LineRenderer))]
public class Rope2D : MonoBehaviour {
	#region Serializable Data
	[Serializable]
	public struct Node
	{
		public Vector3 position;
		public bool connection;
	}
	#endregion

	#region Public memebers
	public float ropeWidth = .25f;
	public float ropeHeight = .1f;
	public float mass = 1;
	public float drag = 0.25f;
	public float edgeRadius;
	public bool useHingeJoint;
	public bool hideInHierarchy = true;
	[Tooltip("Connecting nodes using WheelJoints")]
	public bool fixConnectNodes;

	[HideInInspector]
	public List<Node> nodes;
	[HideInInspector]
	public LineRenderer lineRenderer;
	#endregion

	#region Public methods

	/// <summary>
	/// Runs in edit mode too, so the line follows the nodes in the scene view.
	/// </summary>
	private void Update() 
	{
		UpdatePositions();
	}

	/// <summary>
	/// Line points follow child order, so the chunks must be created in rope order.
	/// </summary>
	public void UpdatePositions() {
		lineRenderer.positionCount = transform.childCount; 
		int i = 0;
		foreach (Transform child in transform) 
		{
			lineRenderer.SetPosition(i++, child.position);	
		}
	}

	/// <summary>
	/// Destroys and recreates every child node from the nodes list. Needs at least one node; an
	/// empty list throws at nodes[0].
	/// </summary>
	public void Rebuild() {

		// Copied to a list first because destroying while iterating the transform would change the
		// child collection.
		foreach (Transform child in transform.Cast<Transform>().ToList()) 
		{	
			// Destroy is deferred to the end of the frame, so during play the old children still
			// count in childCount until then.
			if (Application.isPlaying) 
			{
				Destroy(child.gameObject);
			} 
			else 
			{
				DestroyImmediate(child.gameObject);
			}
		}
		
		if (lineRenderer == null) {
			lineRenderer = GetComponent<LineRenderer> ();
		}

		if (nodes == null) {
			nodes = new List<Node> ();
		}

		//  Builds the base off of which the rest of the nodes will be built
		GameObject connectionNode = BuildNode("ConnectionNode", nodes[0].position, Quaternion.identity);
		// The first node is kinematic only if marked as a connection, which pins the rope's start.
		Rigidbody2D currentRigidbody2D = BuildRigidbody2D(connectionNode, mass, drag, nodes[0].connection);
		
		// Half a chunk width, so wheel joints attach to the previous chunk's far end.
		var offsetAnchor = new Vector2(ropeWidth / 2, 0);
		//  Builds the rest of the node chunks, including the connectionNodes
		for (int i = 1; i < nodes.Count; i++) {
			//  Builds a set of node chunks, works almost identically as to how it works in the editor if you didn't have
			//  the nodes have to snap to set increments to stop the editor from crashing
			Node last = nodes[i - 1];
			Node next = nodes[i];
			currentRigidbody2D = BuildChunk(last.position, next.position, ropeWidth, ropeHeight, currentRigidbody2D);

			//  Builds the connectionNode (as it can be different, simpler version of Chunks) once it reached
			//  a point marked as Connect
			if (next.connection) {
				// Connection points are kinematic anchors placed after the chunks leading up to
				// them.
				GameObject newConnectionNode = BuildNode("ConnectionNode", next.position, Quaternion.identity);
				Rigidbody2D newRigidbody2D = BuildRigidbody2D(newConnectionNode, mass, drag, true);
				if (useHingeJoint && !fixConnectNodes) {
					BuildHingeJoint2D(newConnectionNode, currentRigidbody2D, Vector2.zero);
				} else {
					BuildWheelJoint2D(newConnectionNode, currentRigidbody2D, Vector2.zero, offsetAnchor);
				}
				currentRigidbody2D = newRigidbody2D;
			}
		}

		// An unanchored end gets a free, non-kinematic end node so the last chunk still has a body
		// to join.
		if (!nodes[nodes.Count - 1].connection) {
			//  Builds the last connectionNode at the end, since there shouldn't be one at the start and end
			GameObject endConnectionNode = BuildNode("ConnectionNode", nodes[nodes.Count - 1].position, Quaternion.identity);
			BuildRigidbody2D(endConnectionNode, mass, drag, false);
			if (useHingeJoint && !fixConnectNodes) {
				BuildHingeJoint2D(endConnectionNode, currentRigidbody2D, Vector2.zero);
			} else {
				BuildWheelJoint2D(endConnectionNode, currentRigidbody2D, Vector2.zero, offsetAnchor);
			}
		}

		//  Hide nodes in the hierarchy so that the scene doesn't get cluttered in the editor
		if (hideInHierarchy) {
			foreach (Transform child in transform.Cast<Transform>().ToList()) 
			{
				child.hideFlags = HideFlags.HideInHierarchy;
			}
		}
		UpdatePositions();
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Fills the segment with chunks of the given width, each joined to the previous body. Example:
	/// distance 1.1 and width 0.25 gives 4 full chunks plus 1 for the remainder, 5 in all, so the
	/// last one overshoots the end.
	/// </summary>
	private Rigidbody2D BuildChunk(Vector3 start, Vector3 end, float width, float height, Rigidbody2D currentRigidbody2D) {
		Vector3 step = (end - start).normalized * width;
		//  The number of nodes that are in between the two end nodes, and that don't contain end nodes
		float distance = Vector3.Distance(end, start);
		int count = (int)(distance / width) + ((distance % width > 0) ? 1 : 0);

		//  All half width because solid body positions work from the center
		Vector2 v2halfSize = new Vector2 (width / 2, 0);
		// Chunk positions are centres, so the first one sits half a step from the start.
		Vector3 nodePos = start + (step / 2);
		Quaternion rotation = Quaternion.FromToRotation(Vector3.right, step);

		for (int i = 0; i < count; i++) {
			string nodeName = "Node" + transform.childCount;
			GameObject nextNode = BuildNode(nodeName, nodePos, rotation);
			Rigidbody2D nextRigidbody2D = BuildRigidbody2D(nextNode, mass, drag, false);
			BuildBoxCollider2D(nextNode, width, height);
			// With fixConnectNodes the first chunk after a node uses a wheel joint even when
			// hinges are chosen.
			if(!useHingeJoint || (i == 0 && fixConnectNodes))
				BuildWheelJoint2D(nextNode, currentRigidbody2D, -v2halfSize, currentRigidbody2D.isKinematic? Vector2.zero : v2halfSize);
			else
				BuildHingeJoint2D(nextNode, currentRigidbody2D, -v2halfSize);
			currentRigidbody2D = nextRigidbody2D;
			nodePos += step;
		}
		return currentRigidbody2D;
	}
	
	private BoxCollider2D BuildBoxCollider2D(GameObject node, float width, float height)
	{
		BoxCollider2D collider = node.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(width, height);
		collider.edgeRadius = edgeRadius;
		return collider;
	}
	private Rigidbody2D BuildRigidbody2D(GameObject node, float mass, float linearDrag, bool isKinematic)
	{
		Rigidbody2D rigidBody = node.AddComponent<Rigidbody2D>();
		rigidBody.isKinematic = isKinematic;
		rigidBody.mass = mass;
		rigidBody.drag = linearDrag;
		return rigidBody;
	}

	private HingeJoint2D BuildHingeJoint2D(GameObject node, Rigidbody2D connectedBody, Vector2 anchor) {
		HingeJoint2D hingeJoint = node.AddComponent<HingeJoint2D>();
		hingeJoint.connectedBody = connectedBody;
		hingeJoint.anchor = anchor;
		return hingeJoint;
	}


	private WheelJoint2D BuildWheelJoint2D(GameObject node, Rigidbody2D connectedBody, Vector2 anchor, Vector2 connectedAnchor)
	{	
		WheelJoint2D wheelJoint = node.AddComponent<WheelJoint2D>();
		wheelJoint.connectedBody = connectedBody;
		wheelJoint.anchor = anchor;
		wheelJoint.connectedAnchor = connectedAnchor;
		// High frequency with critical damping keeps the suspension close to rigid.
		wheelJoint.suspension = new JointSuspension2D() { dampingRatio = 1, frequency = 25, angle = 0 }; // k = frequency, j = dampingRatio
		return wheelJoint;
	}

    private GameObject BuildNode(string nodeName, Vector3 position, Quaternion rotation) {
		GameObject obj = new GameObject (nodeName);
		obj.transform.SetParent (transform);
		// Positions are local, so node positions are relative to this rope object.
		obj.transform.localPosition = position;
		obj.transform.localRotation = rotation;
		obj.layer = gameObject.layer;
		return obj;
	}

	//  This is just to have a default set of setting that look nice and make editing easier
	private void Reset() {
		Rope2D obj = this;
		obj.nodes = new List<Node>();
		obj.nodes.Add(new Node() { position = Vector3.left, connection = true });
		obj.nodes.Add(new Node() { position = Vector3.right, connection = true });
		Rebuild();
	}
	#endregion
}
