// Stand-in for the Unity engine, not Unity: only what the SDK's scripts and its example call,
// plus MonoBehaviour.RunFrame, which plays one frame where the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("JISDK.Tests")]

namespace UnityEngine {
	public class Object {
		// Marks the object: its behaviours get no more frames.
		public static void Destroy(Object obj) {
			if (obj is GameObject gameObject) gameObject.destroyed = true;
		}

		// No scenes are loaded here, so every object is kept already.
		public static void DontDestroyOnLoad(Object obj) {}
	}

	public class GameObject : Object {
		internal bool destroyed;
		private List<Component> components = new List<Component>();

		public GameObject(string name) {}

		// As in the engine, a behaviour's Awake runs at once.
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) {
				MonoBehaviour.behaviours.Add(behaviour);
				behaviour.Call("Awake");
			}
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private List<IEnumerator> routines = new List<IEnumerator>();
		private bool started;

		// Runs to the first yield at once; RunFrame resumes it.
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) routines.Add(routine);
		}

		// Stand-in only: plays one frame. Start runs before a behaviour's first frame; each coroutine
		// whose yield is done goes on. True while a coroutine still waits.
		public static bool RunFrame() {
			bool waiting = false;
			foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
				if (behaviour.gameObject.destroyed) continue;
				if (!behaviour.started) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
				foreach (IEnumerator routine in behaviour.routines.ToArray()) {
					bool done = !(routine.Current is CustomYieldInstruction instruction && instruction.keepWaiting);
					if (done && !routine.MoveNext()) behaviour.routines.Remove(routine);
				}
				waiting |= behaviour.routines.Count > 0;
			}
			return waiting;
		}

		internal void Call(string method) {
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public abstract class CustomYieldInstruction {
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		private DateTime end;

		public WaitForSecondsRealtime(float time) {
			end = DateTime.UtcNow.AddSeconds(time);
		}

		public override bool keepWaiting => DateTime.UtcNow < end;
	}

	// A real HTTP GET; error is null on success, else the failure or the HTTP status.
	public class WWW : CustomYieldInstruction, IDisposable {
		private static HttpClient client = new HttpClient();
		private Task request;
		public string text;
		public string error;
		public int bytesDownloaded;

		public WWW(string url) {
			request = Get(url);
		}

		private async Task Get(string url) {
			try {
				using HttpResponseMessage response = await client.GetAsync(url);
				byte[] body = await response.Content.ReadAsByteArrayAsync();
				bytesDownloaded = body.Length;
				text = Encoding.UTF8.GetString(body);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public override bool keepWaiting => !request.IsCompleted;

		public void Dispose() {}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public static class Application {
		public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JISDK")).FullName;
	}

	public static class SystemInfo {
		// Stable on one machine: a hash of its machine-id, or of its name where it has none.
		public static string deviceUniqueIdentifier {
			get {
				string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : Environment.MachineName;
				return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(machine)));
			}
		}
	}

	// Public instance fields, through System.Text.Json. FromJson gives null for an empty string and
	// throws ArgumentException for malformed JSON.
	public static class JsonUtility {
		private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) {
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json) {
			if (string.IsNullOrEmpty(json)) return default;
			try {
				return JsonSerializer.Deserialize<T>(json, options);
			} catch (JsonException e) {
				throw new ArgumentException(e.Message, e);
			}
		}
	}

	public class Sprite : Object {}

	public class HideInInspector : Attribute {}
}

namespace UnityEngine.UI {
	public class Image : Component {
		public Sprite sprite;
	}
}
