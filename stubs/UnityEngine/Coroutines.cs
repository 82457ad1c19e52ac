// Stand-in for UnityEngine's coroutines: Coroutine, WaitForSeconds (scaled game time) and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal float until;
		internal int ran = -1;

		// Whether what it last yielded lets it go on.
		internal bool Ready()
		{
			if (wait is WaitForSeconds)
				return Time.time >= until;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			if (wait is WWW)
				return ((WWW)wait).isDone;
			return true;
		}

		internal void Run()
		{
			ran = Engine.frame;
			try
			{
				if (!routine.MoveNext())
					done = true;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				done = true;
			}
			if (done)
			{
				// Whoever waits on this one goes on at once.
				foreach (var c in Engine.coroutines.ToArray())
					if (c.wait == this && !c.done && c.ran != Engine.frame)
						c.Run();
				return;
			}
			wait = routine.Current;
			if (wait is WaitForSeconds)
				until = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator)
				wait = owner.StartCoroutine((IEnumerator)wait);
		}
	}
}
