// Stand-in for the Unity player's loop, driven by the host: scenes, frames, script messages, triggers and mouse messages; and Application's level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool building;
		internal static int frame;
		internal static string loadName;
		internal static AsyncOperation loadOp;
		static int loadFrames;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
		static GameObject pressed;

		public static bool QuitRequested;

		// Live scene objects in creation order.
		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(o => o.scene && !o.destroyed); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Destroys the last scene's objects but those kept, builds the new one, then Awake and OnEnable in creation order.
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
				return;
			}
			foreach (var go in objects.ToArray())
				if (go.scene && !go.destroyed && go.transform.parentT == null && !go.kept)
					Kill(go);
			objects.RemoveAll(o => o.destroyed);
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (var go in objects.ToArray())
				if (go.scene && !go.destroyed && go.activeInHierarchy)
					foreach (var c in go.comps.ToArray())
						if (c is MonoBehaviour)
							Activate((MonoBehaviour)c);
			Flush();
		}

		// One frame of 1/30 s of game time.
		public static void Step()
		{
			frame++;
			Time.deltaTime = Time.timeScale / 30f;
			Time.time += Time.deltaTime;
			Input.NextFrame();
			foreach (var mb in Live<MonoBehaviour>())
				if (mb.on && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			Message("FixedUpdate");
			foreach (var rb in Live<Rigidbody>())
				rb.transform.position += rb.velocity * Time.deltaTime;
			Triggers();
			Mouse();
			Message("Update");
			foreach (var a in Live<AudioSource>())
				if (a.playing)
					a.time += 1 / 30f;
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.ran != frame && c.Ready())
					c.Run();
			if (loadName != null && (loadOp == null || ++loadFrames > 3))
			{
				var op = loadOp;
				string name = loadName;
				loadName = null;
				loadOp = null;
				loadFrames = 0;
				LoadScene(name);
				if (op != null)
				{
					op.progress = 1;
					op.isDone = true;
				}
			}
			else if (loadOp != null)
				loadOp.progress = Math.Min(0.9f, loadFrames * 0.3f);
			Flush();
		}

		// Drops every object, scene and coroutine and resets the time.
		public static void Reset()
		{
			foreach (var go in objects)
				Mark(go);
			objects.Clear();
			doomed.Clear();
			coroutines.Clear();
			scenes.Clear();
			touching.Clear();
			pressed = null;
			loadName = null;
			loadOp = null;
			loadFrames = 0;
			building = false;
			frame = 0;
			Time.time = 0;
			Time.timeScale = 1;
			Time.deltaTime = 1 / 30f;
			QuitRequested = false;
		}

		// Takes go and its children out of the scene, as a prefab asset.
		public static GameObject MakePrefab(GameObject go)
		{
			if (go.transform.parentT != null)
			{
				go.transform.parentT.children.Remove(go.transform);
				go.transform.parentT = null;
			}
			Unscene(go);
			return go;
		}

		static void Unscene(GameObject go)
		{
			go.scene = false;
			foreach (var t in go.transform.children)
				Unscene(t.gameObject);
		}

		internal static List<T> Live<T>() where T : Component
		{
			var r = new List<T>();
			foreach (var go in objects)
				if (go.scene && !go.destroyed && go.activeInHierarchy)
					foreach (var c in go.comps)
						if (c is T)
							r.Add((T)c);
			return r;
		}

		internal static List<Collider> Colliders() { return Live<Collider>().FindAll(c => c.enabled); }
		internal static List<Camera> Cameras() { return Live<Camera>().FindAll(c => c.en); }

		static void Message(string name)
		{
			foreach (var mb in Live<MonoBehaviour>())
				if (mb.on && mb.started && !mb.destroyed)
					Call(mb, name);
		}

		// Awake once the object is active, then OnEnable if the script is enabled.
		internal static void Activate(MonoBehaviour mb)
		{
			var go = mb.go;
			if (building || !go.scene || mb.destroyed || !go.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.en && !mb.on && !mb.destroyed && go.activeInHierarchy)
			{
				mb.on = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.on)
				return;
			mb.on = false;
			Call(mb, "OnDisable");
		}

		internal static void WakeTree(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (var c in go.comps.ToArray())
				if (c is MonoBehaviour)
					Activate((MonoBehaviour)c);
			foreach (var t in go.transform.children.ToArray())
				WakeTree(t.gameObject);
		}

		// OnDisable and the end of the coroutines for an object that is no longer active, and its children.
		internal static void SleepTree(GameObject go)
		{
			if (go.activeInHierarchy)
				return;
			foreach (var c in go.comps.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null)
				{
					Deactivate(mb);
					mb.StopAllCoroutines();
				}
			}
			foreach (var t in go.transform.children.ToArray())
				SleepTree(t.gameObject);
		}

		static void Kill(GameObject go)
		{
			go.self = false;
			SleepTree(go);
			Mark(go);
			if (go.transform.parentT != null)
				go.transform.parentT.children.Remove(go.transform);
		}

		static void Mark(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.comps)
				c.destroyed = true;
			foreach (var t in go.transform.children)
				Mark(t.gameObject);
		}

		// The destroys asked for during the frame.
		static void Flush()
		{
			while (doomed.Count > 0)
			{
				var list = doomed.ToArray();
				doomed.Clear();
				foreach (var o in list)
				{
					var c = o as Component;
					if (o.destroyed || o is Transform)
						continue;
					if (o is GameObject)
						Kill((GameObject)o);
					else if (c != null)
					{
						if (c is MonoBehaviour)
						{
							Deactivate((MonoBehaviour)c);
							((MonoBehaviour)c).StopAllCoroutines();
						}
						c.destroyed = true;
						c.go.comps.Remove(c);
					}
					else
						o.destroyed = true;
				}
			}
			objects.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// Unity's serializer defaults: null serialized strings, arrays, lists and [Serializable] classes become empty ones.
		internal static void Defaults(object o, int depth)
		{
			foreach (var f in Object.Fields(o.GetType()))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.GetValue(o) != null)
					continue;
				var t = f.FieldType;
				object v = null;
				if (t == typeof(string))
					v = "";
				else if (t.IsArray && t.GetArrayRank() == 1)
					v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					v = Activator.CreateInstance(t);
				else if (Object.Plain(t) && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null)
				{
					v = Activator.CreateInstance(t);
					Defaults(v, depth + 1);
				}
				if (v != null)
					f.SetValue(o, v);
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// A method of that name with at most one parameter, on the class or a class it derives from, private ones too.
		internal static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m))
				return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters().Length <= 1)
					{
						m = x;
						break;
					}
			return methods[(type, name)] = m;
		}

		// Calls it; what the script throws is logged, as Unity does.
		internal static object Run(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			catch (ArgumentException e) { Debug.LogError(e); }
			return null;
		}

		// Sends a message to one script: an IEnumerator answer runs as a coroutine. False when it has no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			var m = Method(mb.GetType(), name);
			if (m == null)
				return false;
			var r = Run(mb, m, arg) as IEnumerator;
			if (r != null)
				mb.StartCoroutine(r);
			return true;
		}

		static Rigidbody Body(Transform t)
		{
			for (; t != null; t = t.parentT)
			{
				var rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null)
					return rb;
			}
			return null;
		}

		// Enter, Stay and Exit for overlapping boxes (in x and y) of which at least one belongs to a rigidbody.
		static void Triggers()
		{
			var cols = Colliders();
			int n = cols.Count;
			var box = new Bounds[n];
			var body = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				box[i] = cols[i].bounds;
				body[i] = Body(cols[i].transform);
			}
			var now = new List<(Collider, Collider)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					if ((object)body[i] == body[j])
						continue;
					Vector3 a0 = box[i].min, a1 = box[i].max, b0 = box[j].min, b1 = box[j].max;
					if (a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y)
						now.Add(cols[i].id < cols[j].id ? (cols[i], cols[j]) : (cols[j], cols[i]));
				}
			var before = new HashSet<(Collider, Collider)>(touching);
			var still = new HashSet<(Collider, Collider)>(now);
			var live = new HashSet<Collider>(cols);
			foreach (var p in now)
				Notify(p.Item1, p.Item2, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching)
				if (!still.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2))
					Notify(p.Item1, p.Item2, "OnTriggerExit");
			touching = now;
		}

		static void Notify(Collider a, Collider b, string ev)
		{
			Tell(a, b, ev);
			Tell(b, a, ev);
		}

		// To the collider's object and to the object of its rigidbody.
		static void Tell(Collider self, Collider other, string ev)
		{
			self.gameObject.SendMessage(ev, other, SendMessageOptions.DontRequireReceiver);
			var rb = Body(self.transform);
			if (rb != null && (object)rb.gameObject != self.gameObject)
				rb.gameObject.SendMessage(ev, other, SendMessageOptions.DontRequireReceiver);
		}

		// OnMouseDown, OnMouseDrag and OnMouseUpAsButton for the nearest collider under the mouse, main camera first.
		static void Mouse()
		{
			bool held = Input.GetMouseButton(0), down = Input.GetMouseButtonDown(0);
			if (!down && (held || pressed == null))
			{
				if (held && pressed != null)
					pressed.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
				return;
			}
			GameObject over = null;
			var cams = Cameras();
			var main = Camera.main;
			if (main != null)
			{
				cams.Remove(main);
				cams.Insert(0, main);
			}
			foreach (var cam in cams)
			{
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
				{
					over = hit.collider.gameObject;
					break;
				}
			}
			if (down)
			{
				pressed = over;
				if (over != null)
					over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				return;
			}
			if ((object)over == pressed)
				pressed.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			pressed = null;
		}
	}

	public static partial class Application
	{
		// Loaded at the end of the frame.
		public static void LoadLevel(string name)
		{
			Engine.loadName = name;
			Engine.loadOp = null;
		}

		// Loaded a few frames later; progress rises until then.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.loadName = name;
			return Engine.loadOp = new AsyncOperation();
		}
	}
}
