/*
 * Starts loading nextLevel asynchronously on Start and copies the load progress into the progress
 * bar after each frame until loading is done.
 */
using System.Collections;
using UnityEngine;

public class LoadLevelAdditive : MonoBehaviour
{
	public string nextLevel;

	public tk2dUIProgressBar bar;

	private IEnumerator Start()
	{
		AsyncOperation op = Application.LoadLevelAsync(this.nextLevel);
		while (!op.isDone)
		{
			yield return null;
			this.bar.Value = op.progress;
		}
		yield break;
	}
}
