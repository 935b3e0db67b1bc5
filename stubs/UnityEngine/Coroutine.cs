// Part of the engine stand-in: Unity's coroutine and yield types (what a coroutine can wait for).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal int resumeFrame;
		internal float resumeTime;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// isDone and progress default to finished here; in Unity they report a load still running.
		/// </summary>
		public bool isDone { get; internal set; } = true;
		public float progress { get; internal set; } = 1f;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object result;
		public Object asset { get { return result; } }
	}
}
