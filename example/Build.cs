using UnityEngine;

/// <summary>
/// Small helpers the scene builders use to put plain placeholder objects together
/// (no art: empty objects, box colliders, text meshes, materials).
/// </summary>
public static class Build
{
	public const int UiLayer = 5;

	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static GameObject Prefab(string name)
	{
		return EngineHost.CreatePrefab(name);
	}

	public static TextMesh Text(string name, Transform parent, float x, float y, string text)
	{
		TextMesh mesh = Obj(name, parent, x, y, 6).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>
	/// A tappable button: a UI-layer object with the Touchable and its box collider.
	/// </summary>
	public static T Button<T>(string name, Transform parent, float x, float y, float z = 6) where T : Touchable
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.layer = UiLayer;
		T button = go.AddComponent<T>();
		go.GetComponent<BoxCollider>().size = new Vector3(1f, 0.6f, 0.2f);
		return button;
	}

	public static Material Mat(string shader)
	{
		return new Material(Shader.Find(shader));
	}

	public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = null)
	{
		GameObject go = Obj(name, parent, position.x, position.y, position.z);
		go.AddComponent<BoxCollider>().size = size;
		if (tag != null)
			go.tag = tag;
		return go;
	}

	public static T Child<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
	{
		return Obj(name, parent, x, y, z).AddComponent<T>();
	}
}
