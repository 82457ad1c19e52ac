// Stand-in for UnityEngine's GameObject: name, tag, layer, activation, components and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, scene = true, kept;
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when set to a tag not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is accepted here, unlike Unity, which logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;
		public readonly Transform transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (self == value)
				return;
			self = value;
			if (value)
				Engine.WakeTree(this);
			else
				Engine.SleepTree(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Engine.Defaults(c, 0);
			if (c is MonoBehaviour)
				Engine.Activate((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in comps)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		// Depth first over this object and its children, active ones only.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			var c = GetComponent(typeof(T));
			if (c != null)
				return (T)(object)c;
			foreach (var t in transform.children)
			{
				var r = t.gameObject.GetComponentInChildren<T>();
				if (r != null)
					return r;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method on every script of the object (disabled ones too); none on an inactive object.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			if (activeInHierarchy && !destroyed)
				foreach (var c in comps.ToArray())
					if (c is MonoBehaviour && !c.destroyed)
						got |= Engine.Call((MonoBehaviour)c, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
		}
	}
}
