// Stand-in for UnityEngine's Transform: hierarchy, positions and scales without rotation (world = parent's position + parent's scale x local).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 local, scale = Vector3.one;
		/// <summary>
		/// Rotation is only stored here and never changes positions, scales or children, unlike
		/// Unity.
		/// </summary>
		public Quaternion rotation = Quaternion.identity;

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public Vector3 lossyScale { get { return parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale); } }

		public Vector3 position
		{
			get { return parentT == null ? local : parentT.position + Vector3.Scale(parentT.lossyScale, local); }
			set { local = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		// Re-parenting keeps the world position and scale.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (value == null)
					value = null; // a destroyed parent counts as none
				if ((object)value == parentT)
					return;
				Vector3 p = position, s = lossyScale;
				if (parentT != null)
					parentT.children.Remove(this);
				parentT = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				scale = value == null ? s : Div(s, value.lossyScale);
				if (gameObject.activeInHierarchy)
					Engine.WakeTree(gameObject);
				else
					Engine.SleepTree(gameObject);
			}
		}

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// A direct child by name ("a/b" goes down a path).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void Translate(Vector3 v) { position += v; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
