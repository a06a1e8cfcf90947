// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// Rendering, sound and particles keep readable state only; nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// Returns and replaces the shared material itself; Unity's getter first gives the renderer
		/// its own copy of the material, so changes here reach every renderer sharing it.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		internal Shader(string shaderName) { name = shaderName; }

		// The loaded shader of that name, made on first request.
		public static Shader Find(string name)
		{
			foreach (Object o in Engine.AllObjects(typeof(Shader)))
				if (o.name == name) return (Shader)o;
			// An unknown name yields a new shader of that name; Unity's Shader.Find returns null
			// when no shader has that name.
			return new Shader(name);
		}
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(string shaderName) : this(Shader.Find(shaderName)) { }
		public Material(Shader shader) { this.shader = shader; }

		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			triangles = new int[0];
			colors = new Color[0];
			uv = new Vector2[0];
		}
	}

	public class MeshFilter : Component
	{
		/// <summary>
		/// A plain field; Unity's mesh getter makes a copy of a shared mesh for this filter.
		/// </summary>
		public Mesh mesh;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f, volume = 1f;
		public bool loop;
		bool playing;

		/// <summary>
		/// Stays true after Play until Stop is called; in Unity a sound that does not loop stops
		/// playing by itself when its clip ends.
		/// </summary>
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public float time;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			time = restart ? t : time + t;
		}
	}

	// The legacy emitter: emitted particles are counted.
	public class ParticleEmitter : Component
	{
		int emitted;

		public int particleCount { get { return emitted; } }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity) { emitted++; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
