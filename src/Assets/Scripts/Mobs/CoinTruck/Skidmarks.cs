/*
 * Builds one dynamic mesh of skid-mark strips from points handed in by callers. AddSkidMark stores
 * each point in a ring buffer of maxMarks sections. It links the point to the caller's previous
 * point and computes left and right edges across the direction of travel. The returned number is
 * passed back on the next call to extend the same strip. LateUpdate runs only after something was
 * added, and then rebuilds the whole mesh with one quad per linked pair, fading alpha toward older
 * links.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Skidmarks : MonoBehaviour
{
	private int indexShift = 0;
	/// <summary>
	/// Counts every mark ever added and keeps growing past maxMarks; slot numMarks % maxMarks is
	/// the one written next.
	/// </summary>
	private int numMarks = 0;
	private markSection[] skidmarks;
	/// <summary>
	/// Set by AddSkidMark and cleared by LateUpdate, so the mesh is rebuilt at most once a frame
	/// and only after a change.
	/// </summary>
	private bool updated;

	public int maxMarks = 1024;
	public float groundOffset = 0.02f;
	public float minDistance = 0.1f;

	void Awake()
	{
		skidmarks = new markSection[maxMarks];

		for (int i = 0; i < maxMarks; i++)
		{
			skidmarks[i] = new markSection();
		}

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter.mesh == null)
		{
			filter.mesh = new Mesh();
		}
	}

	// +---+
	// | / |
	// |/  |
	// +---+
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, float width, int lastIndex)
	{
		// Intensity is capped at 1. A negative intensity adds nothing and returns -1, which a
		// caller can pass back as lastIndex to start a new strip.
		if (intensity > 1.0f)
		{
			intensity = 1.0f;
		}
		if (intensity < 0.0f)
		{
			return -1;
		}
		// Sections are reused as a ring: with maxMarks 1024, mark 1030 overwrites slot 6.
		markSection curr = skidmarks[numMarks % maxMarks];
		curr.pos = pos + normal * groundOffset;
		curr.normal = normal;
		curr.intensity = intensity;
		curr.lastIndex = lastIndex;
		// Only a mark with a predecessor gets edge points computed here; a strip's first mark gets
		// its edges when the second mark arrives.
		if (lastIndex != -1)
		{
			markSection last = skidmarks[lastIndex % maxMarks];
			Vector3 dir = curr.pos - last.pos;
			// The tangent is perpendicular to both the travel direction and the normal, so the
			// edges lie across the track. For example, travel along +z on a +y normal gives
			// cross((0,0,1),(0,1,0)) = (-1,0,0); with width 0.2, posl is 0.1 to the left of pos
			// and posr is 0.1 to the right.
			Vector3 tangent = Vector3.Cross(dir, normal).normalized;

			curr.posl = curr.pos + tangent * width * 0.5f;
			curr.posr = curr.pos - tangent * width * 0.5f;

			curr.tangent = new Vector4(tangent.x, tangent.y, tangent.z, 1.0f);

			// The strip's first section has no direction of its own, so it borrows this tangent
			// and these edges.
			if (last.lastIndex == -1)
			{
				last.tangent = curr.tangent;
				last.posl = curr.pos + tangent * width * 0.5f;
				last.posr = curr.pos - tangent * width * 0.5f;
			}
		}

		numMarks++;
		updated = true;

		// Returns the absolute mark number rather than the slot, so LateUpdate can compare a later
		// lastIndex against numMarks - maxMarks to judge its age.
		return numMarks - 1;
	}

	/// <summary>
	/// One point of a strip: its centre, surface normal, edge points, a tangent with w = 1 for the
	/// mesh, an intensity used as alpha, and the absolute number of its predecessor, or -1 if it
	/// has none.
	/// </summary>
	private class markSection
	{
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
		public float intensity;
		public int lastIndex;
	}

	// Update mesh before rendering
	void LateUpdate()
	{
		if (!updated)
		{
			return;
		}

		updated = false;

		MeshFilter filter = GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		mesh.Clear();

		int quads = 0;

		// The first pass only counts quads, so the arrays can be sized exactly. A section draws a
		// quad when it has a predecessor numbered above numMarks - maxMarks; for example, with
		// 1500 marks and maxMarks 1024, the predecessor must be above 476.
		for (int i = 0; i < numMarks && i < maxMarks; i++)
		{
			if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks - maxMarks)
			{
				quads++;
			}
		}

		Vector3[] vertices = new Vector3[quads * 4];
		Vector3[] normals = new Vector3[quads * 4];
		Vector4[] tangents = new Vector4[quads * 4];
		Color[] colors = new Color[quads * 4];
		Vector2[] uvs = new Vector2[quads * 4];
		// Each quad has its own four vertices and two triangles, so no vertices are shared between
		// quads.
		int[] triangles = new int[quads * 6];

		quads = 0;
		for (int i = 0; i < numMarks && i < maxMarks; i++)
		{
			if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks - maxMarks)
			{
				markSection curr = skidmarks[i];
				markSection last = skidmarks[curr.lastIndex % maxMarks];

				vertices[quads * 4 + 0] = last.posl;
				vertices[quads * 4 + 1] = last.posr;
				vertices[quads * 4 + 2] = curr.posl;
				vertices[quads * 4 + 3] = curr.posr;

				normals[quads * 4 + 0] = last.normal;
				normals[quads * 4 + 1] = last.normal;
				normals[quads * 4 + 2] = curr.normal;
				normals[quads * 4 + 3] = curr.normal;

				tangents[quads * 4 + 0] = last.tangent;
				tangents[quads * 4 + 1] = last.tangent;
				tangents[quads * 4 + 2] = curr.tangent;
				tangents[quads * 4 + 3] = curr.tangent;

				// Predecessors numbered from numMarks - maxMarks up to the halfway point fade from
				// 0 to full alpha, and newer ones stay at full alpha. For example, with 2048 marks
				// and maxMarks 1024, lastIndex 1024 gives 0, 1280 gives 0.5 and 1536 or more gives
				// 1.
				float lerp = Mathf.InverseLerp(numMarks - maxMarks, numMarks - maxMarks / 2, curr.lastIndex);

				// Only alpha varies; RGB is always black.
				colors[quads * 4 + 0] = new Color(0, 0, 0, last.intensity * lerp);
				colors[quads * 4 + 1] = new Color(0, 0, 0, last.intensity * lerp);
				colors[quads * 4 + 2] = new Color(0, 0, 0, curr.intensity * lerp);
				colors[quads * 4 + 3] = new Color(0, 0, 0, curr.intensity * lerp);

				uvs[quads * 4 + 0] = new Vector2(0.0f, 0.0f);
				uvs[quads * 4 + 1] = new Vector2(1.0f, 0.0f);
				uvs[quads * 4 + 2] = new Vector2(0.0f, 1.0f);
				uvs[quads * 4 + 3] = new Vector2(1.0f, 1.0f);

				// Indices are written out of order so the triangles wind as last-left, curr-left,
				// last-right and then curr-left, curr-right, last-right.
				triangles[quads * 6 + 0] = quads * 4 + 0;
				triangles[quads * 6 + 2] = quads * 4 + 1;
				triangles[quads * 6 + 1] = quads * 4 + 2;
				triangles[quads * 6 + 3] = quads * 4 + 2;
				triangles[quads * 6 + 5] = quads * 4 + 1;
				triangles[quads * 6 + 4] = quads * 4 + 3;
				quads++;
			}
		}
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count.
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.uv = uvs;
	}
}
