// Stand-in for the rest of UnityEngine: Debug, Gizmos, PlayerPrefs, Application's data folder and Quit,
// Screen, SystemInfo, Resources, Animator, ParticleSystem, renderers, materials and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Goes to standard error, where Unity writes to its console and log.
		/// </summary>
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Gizmos
	{
		/// <summary>
		/// Draws nothing in this stub, whereas Unity draws a sphere in the Scene view.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static partial class Application
	{
		static string dataPath;

		// The data folder: "data" under the current directory unless the host sets it.
		public static string persistentDataPath
		{
			get
			{
				string path = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
				Directory.CreateDirectory(path);
				return path;
			}
			set { dataPath = value; }
		}

		/// <summary>
		/// Only raises a flag on Engine, whereas Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }
	}

	// Kept as JSON (strings and ints) in prefs.json in the data folder, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string prefsFile;

		static Dictionary<string, object> Prefs
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "prefs.json");
				if (file != prefsFile)
				{
					prefsFile = file;
					prefs = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
							prefs[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
				}
				return prefs;
			}
		}

		static object Get(string key)
		{
			object v;
			return Prefs.TryGetValue(key, out v) ? v : null;
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			Save();
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key) as string ?? defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key); return v is int ? (int)v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }

		public static void DeleteKey(string key)
		{
			if (Prefs.Remove(key))
				Save();
		}

		public static void Save() { File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.json"), JsonSerializer.Serialize(Prefs)); }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1024 by 768 here, where Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		// A GUID made on first use and kept in the data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file);
			}
		}
	}

	public static class Resources
	{
		// Resources/<name>.xml (or .txt, .json) beside the running assembly, as a TextAsset; null when missing.
		public static Object Load(string name)
		{
			foreach (var ext in new[] { ".xml", ".txt", ".json" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; private set; }
	}

	public class Animator : Behaviour
	{
		// The current state's tag; the host may set it.
		public string stateTag = "";

		/// <summary>
		/// Ignores the trigger, so the state tag stays as set; Unity sets the trigger parameter.
		/// </summary>
		public void SetTrigger(string name) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { tag = stateTag }; }
	}

	public struct AnimatorStateInfo
	{
		public string tag;
		public bool IsTag(string name) { return name == tag; }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float lifetime;
		}

		// The live particles; Emit adds some at the system's position.
		public List<Particle> particles = new List<Particle>();

		/// <summary>
		/// Does nothing in this stub; in Unity, Play starts the system emitting.
		/// </summary>
		public void Play() { }

		public int particleCount { get { return particles.Count; } }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				particles.Add(new Particle { position = transform.position, lifetime = 1 });
		}

		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Count);
			particles.CopyTo(0, into, 0, n);
			return n;
		}

		public void SetParticles(Particle[] from, int count)
		{
			particles.Clear();
			for (int i = 0; i < count; i++)
				if (from[i].lifetime > 0)
					particles.Add(from[i]);
		}
	}

	public class Renderer : Component
	{
		public int sortingLayerID;
		Material shared;
		public Material material { get { return shared ?? (shared = new Material()); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class ExecuteInEditMode : Attribute
	{
	}
}
