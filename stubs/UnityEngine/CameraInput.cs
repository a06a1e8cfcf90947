// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// Camera (perspective projection over the screen), Input (touches and keys the host sets), GUI (boxes and buttons).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.gameObjects)
				{
					if (g.dead || g.tag != "MainCamera" || !Engine.LiveActive(g)) continue;
					foreach (Component c in g.comps)
					{
						Camera cam = c as Camera;
						if (!ReferenceEquals(cam, null) && !cam.dead && cam.enabled) return cam;
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

		// Pixels from the bottom left; the ray starts on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = TanHalfFov;
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * tan * aspect, (position.y / Screen.height * 2 - 1) * tan, 1);
			Transform t = transform;
			Vector3 dir = t.rotation * local;
			return new Ray(t.position + dir * nearClipPlane, dir);
		}

		// x, y in pixels, z the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float depth = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z, tan = TanHalfFov;
			return new Vector3(
				(local.x / (depth * tan * aspect) + 1) * 0.5f * Screen.width,
				(local.y / (depth * tan) + 1) * 0.5f * Screen.height,
				local.z);
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			tapCount = 1;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
	}

	// The frame's touches and keys come from the host (EngineHost.SetTouches, KeyDown, KeyUp).
	public static class Input
	{
		public static Touch[] touches { get { return (Touch[])Engine.touches.Clone(); } }
		public static int touchCount { get { return Engine.touches.Length; } }
		public static Touch GetTouch(int index) { return Engine.touches[index]; }

		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyNamed(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyNamed(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyNamed(name)); }

		static KeyCode KeyNamed(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			switch (n)
			{
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "return": return KeyCode.Return;
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "menu": return KeyCode.Menu;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	// Immediate-mode GUI reduced to what the host needs: the texts shown, and clicks it asks for.
	public static class GUI
	{
		public static void Box(Rect position, string text) { Engine.guiBoxes.Add(text); }

		public static bool Button(Rect position, string text)
		{
			Engine.guiButtons.Add(text);
			return Engine.guiClicks.Remove(text);
		}
	}
}
