// Stand-in for the Android plug-in's singleton access: one lazily made component on its own kept GameObject.
using UnityEngine;

public static class SA_Singleton<T> where T : MonoBehaviour
{
	static T made;

	public static T instance
	{
		get
		{
			if (made == null)
			{
				var go = new GameObject(typeof(T).Name);
				Object.DontDestroyOnLoad(go);
				made = go.AddComponent<T>();
			}
			return made;
		}
	}
}
