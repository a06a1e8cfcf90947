// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// Time, Application, Screen, PlayerPrefs, Resources/TextAsset, WWW, Debug, iPhoneSettings, AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A simulated clock: each frame adds EngineHost.FrameStep real seconds and FrameStep * timeScale game seconds.
	public static class Time
	{
		public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
		public static float deltaTime { get { return Engine.inFixed ? Engine.fixedDeltaTime : Engine.deltaTime; } }
		public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = Math.Max(1e-5f, value); } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = Math.Max(0f, value); } }
		public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelTime); } }
		public static int frameCount { get { return Engine.frame; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		// The load happens at the end of the current frame.
		public static void LoadLevel(string name)
		{
			if (Engine.sceneNames.IndexOf(name) < 0)
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else
				Engine.pendingLevel = name;
		}

		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static RuntimePlatform platform { get { return Engine.platform; } }
		/// <summary>
		/// Always false in this stub, even when platform reports an editor value; Unity returns
		/// true inside its editor.
		/// </summary>
		public static bool isEditor { get { return false; } }

		public static void Quit() { Engine.quitRequested = true; }

		public static void OpenURL(string url)
		{
			Engine.urls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		// One folder for the game, the same at every start, unless the host set another.
		static string DefaultDataPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin"); } }

		public static string persistentDataPath
		{
			get
			{
				string path = Engine.dataPath ?? DefaultDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.screenWidth; } }
		public static int height { get { return Engine.screenHeight; } }
		public static int sleepTimeout { get { return Engine.sleepTimeout; } set { Engine.sleepTimeout = value; } }
	}

	// Kept in the file PlayerPrefs.json in persistentDataPath: read on first use, written by Save()
	// and when the application quits (EngineHost.ApplicationQuit).
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs { get { if (!Engine.prefsLoaded) Load(); return Engine.prefs; } }
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }

		// Each key: [type, value] with the value in invariant text.
		public static void Save()
		{
			Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> pair in prefs)
				saved[pair.Key] = new[] { pair.Value.GetType().Name, Convert.ToString(pair.Value, CultureInfo.InvariantCulture) };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
		}

		static void Load()
		{
			Engine.prefsLoaded = true;
			if (!File.Exists(FilePath)) return;
			foreach (KeyValuePair<string, string[]> pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
			{
				string value = pair.Value[1];
				Engine.prefs[pair.Key] = pair.Value[0] == "Int32" ? int.Parse(value, CultureInfo.InvariantCulture)
					: pair.Value[0] == "Single" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
			}
		}
	}

	public class TextAsset : Object
	{
		readonly string content;

		internal TextAsset(string text) { content = text; }

		public string text { get { return content; } }
		public override string ToString() { return content; }
	}

	public static class Resources
	{
		// A text file from the "Resources" folder beside the running program: Resources/<path>.<any extension>.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(path);
			string[] found = Directory.GetFiles(dir);
			Array.Sort(found, StringComparer.Ordinal);
			foreach (string f in found)
				if (Path.GetFileNameWithoutExtension(f) == file)
				{
					// Each match is read as text and becomes a TextAsset, whatever its extension;
					// Unity loads each asset as its own type, such as a texture or prefab.
					TextAsset asset = new TextAsset(File.ReadAllText(f));
					asset.name = file;
					return asset;
				}
			return null;
		}

		// Every loaded object of the type: scene objects, inactive ones, prefabs, materials...
		public static Object[] FindObjectsOfTypeAll(Type type) { return (Object[])Engine.TypedArray(type, Engine.AllObjects(type)); }
	}

	// A real HTTP GET in the background with a short timeout; text is "" and error set when it fails.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(4) };
		readonly Task<string> request;
		readonly string address;

		public WWW(string url)
		{
			address = url;
			request = Task.Run(() => client.GetStringAsync(url));
		}

		public string url { get { return address; } }
		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return request.IsCompletedSuccessfully ? request.Result ?? "" : ""; } }

		public string error
		{
			get
			{
				if (!request.IsCompleted || request.IsCompletedSuccessfully) return null;
				return request.Exception != null ? request.Exception.GetBaseException().Message : "canceled";
			}
		}

		internal void WaitDone()
		{
			try { request.Wait(TimeSpan.FromSeconds(6)); }
			catch (Exception) { }
		}

		public void Dispose() { }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log("", message); }
		public static void LogWarning(object message) { Engine.Log("[Warning] ", message); }
		public static void LogError(object message) { Engine.Log("[Error] ", message); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public enum iPhoneNetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaWiFiNetwork = 2 }

	public static class iPhoneSettings
	{
		public static iPhoneNetworkReachability internetReachability { get { return Engine.reachability; } }
	}

	// Records each Call in EngineHost.JavaCalls; Call<T> answers from EngineHost.JavaAnswers (by method name).
	public class AndroidJavaObject : IDisposable
	{
		readonly string javaClass;

		/// <summary>
		/// The arguments are ignored; Unity passes them to the Java constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { javaClass = className; }

		public void Call(string methodName, params object[] args) { Record(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Record(methodName, args);
			object v;
			// A method with no entry in the answers, or one of another type, gives the type's
			// default; Unity returns what the Java method returned.
			return Engine.javaAnswers.TryGetValue(methodName, out v) && v is ReturnType ? (ReturnType)v : default(ReturnType);
		}

		void Record(string methodName, object[] args)
		{
			EngineHost.JavaCall call = new EngineHost.JavaCall();
			call.ClassName = javaClass;
			call.Method = methodName;
			call.Args = args ?? new object[0];
			Engine.javaCalls.Add(call);
		}

		public void Dispose() { }
	}
}
