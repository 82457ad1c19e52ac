// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: what a script reaches through its object, and its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		/// <summary>
		/// Every ancestor is searched, inactive ones too, unlike Unity, whose default skips
		/// components on inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool en = true;

		// OnEnable and OnDisable follow the flag on an active object.
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value)
					return;
				en = value;
				var mb = this as MonoBehaviour;
				if (mb == null)
					return;
				if (value)
					Engine.Activate(mb);
				else
					Engine.Deactivate(mb);
			}
		}

		public bool isActiveAndEnabled { get { return en && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on, started;

		// Runs the routine to its first yield at once, then once a frame as its yields allow.
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.Method(GetType(), methodName);
			var r = m == null ? null : Engine.Run(this, m, value) as IEnumerator;
			if (r == null)
			{
				Debug.LogError("Coroutine " + methodName + " couldn't be started on " + name);
				return null;
			}
			return StartCoroutine(r, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
			Engine.coroutines.Add(c);
			c.Run();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.coroutines)
				if ((object)c.owner == this && c.methodName == methodName)
					c.done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in Engine.coroutines)
				if ((object)c.owner == this && c.routine == routine)
					c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Engine.coroutines)
				if ((object)c.owner == this)
					c.done = true;
		}
	}
}
