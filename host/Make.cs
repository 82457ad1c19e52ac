// The host's helpers for building the game's scenes from its real classes with blank placeholder art.
using System;
using UnityEngine;

static class Make
{
	/// <summary>A named placeholder object under parent (or at the root), at a local position.</summary>
	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>A placeholder carrying component T.</summary>
	public static T With<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>A box collider of w x h world units (pixels) on go.</summary>
	public static BoxCollider Box(GameObject go, float w, float h, bool trigger = true)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 10);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A text mesh placeholder.</summary>
	public static tk2dTextMesh Text(string name, GameObject parent, string text = "")
	{
		var t = With<tk2dTextMesh>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>A button placeholder: a tk2dUIItem that sends handler to target when clicked.</summary>
	public static tk2dUIItem Button(string name, GameObject parent, GameObject target, string handler)
	{
		var item = With<tk2dUIItem>(name, parent);
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = handler;
		return item;
	}

	/// <summary>Takes go out of the scene, as a prefab asset is.</summary>
	public static GameObject Prefab(GameObject go)
	{
		return Engine.MakePrefab(go);
	}

	/// <summary>A named clip.</summary>
	public static AudioClip Clip(string name)
	{
		return new AudioClip(name);
	}
}
