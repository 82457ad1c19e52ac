// Stand-in for UnityEngine's Object: Unity's null rules for destroyed objects, Destroy, Instantiate, finding objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object counts as null, as in Unity.
		static bool Gone(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Gone(o); }
		public static bool operator ==(Object a, Object b) { return Gone(a) || Gone(b) ? Gone(a) && Gone(b) : (object)a == (object)b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Removed at the end of the frame.
		public static void Destroy(Object o)
		{
			// A Transform is queued here too but skipped without a message when the frame ends,
			// where Unity logs an error and does not destroy it.
			if (!Gone(o) && !Engine.doomed.Contains(o))
				Engine.doomed.Add(o);
		}

		public static void DestroyObject(Object o) { Destroy(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			// Any object is marked, root or child, without the warning Unity gives for a child; a
			// marked child still goes with its unmarked root when the next scene loads.
			var go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (go != null)
				go.kept = true;
		}

		// The components of a type (or GameObjects) on active scene objects; the array has that element type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Engine.objects)
				if (go.scene && !go.destroyed && go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go))
						found.Add(go);
					foreach (var c in go.comps)
						if (type.IsInstanceOfType(c))
							found.Add(c);
				}
			var a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			var t = original is GameObject ? ((GameObject)original).transform : original is Component ? ((Component)original).transform : null;
			return t == null ? Instantiate(original, Vector3.zero, Quaternion.identity) : Instantiate(original, t.position, t.rotation);
		}

		// A deep copy of the object's tree and of its components' fields; references into the tree point at the copies.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (Gone(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			var copy = Copy(src, map, pairs);
			copy.name = src.name + "(Clone)";
			copy.transform.local = position;
			copy.transform.rotation = rotation;
			foreach (var p in pairs)
			{
				// Every instance field is copied, private and [NonSerialized] ones too, where
				// Unity copies only serialized fields and leaves the rest at their initial values;
				// values of other classes, such as a Dictionary, end up shared by original and
				// clone.
				foreach (var f in Fields(p.Key.GetType()))
					f.SetValue(p.Value, Remap(f.GetValue(p.Key), map, 0));
				if (p.Key is Behaviour)
					((Behaviour)p.Value).en = ((Behaviour)p.Key).en;
			}
			Engine.WakeTree(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.self = src.self;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.local = src.transform.local;
			go.transform.scale = src.transform.scale;
			go.transform.rotation = src.transform.rotation;
			foreach (var c in src.comps)
				if (!(c is Transform))
				{
					var n = (Component)Activator.CreateInstance(c.GetType());
					go.Attach(n);
					map[c] = n;
					pairs.Add(new KeyValuePair<Component, Component>(c, n));
				}
			foreach (var child in src.transform.children)
			{
				var t = Copy(child.gameObject, map, pairs).transform;
				t.parentT = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// The instance fields of a type's classes, up to the engine's own base classes.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] r;
			if (!fieldCache.TryGetValue(type, out r))
			{
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				fieldCache[type] = r = list.ToArray();
			}
			return r;
		}

		// A [Serializable] class of the game's own, not an engine object.
		internal static bool Plain(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.FullName.StartsWith("System");
		}

		static readonly MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object Remap(object v, Dictionary<object, object> map, int depth)
		{
			object m;
			if (v == null || depth > 8)
				return v;
			if (v is Object)
				return map.TryGetValue(v, out m) ? m : v;
			var type = v.GetType();
			if (v is Array)
			{
				var a = (Array)((Array)v).Clone();
				if (!type.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++)
						a.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(type);
				foreach (var x in (IList)v)
					l.Add(Remap(x, map, depth + 1));
				return l;
			}
			if (Plain(type))
			{
				var c = clone.Invoke(v, null);
				foreach (var f in Fields(type))
					f.SetValue(c, Remap(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}
	}
}
