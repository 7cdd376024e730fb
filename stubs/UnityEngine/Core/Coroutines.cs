// Stand-in for UnityEngine (Unity engine): coroutines, yield instructions and AsyncOperation, stepped by the EngineHost player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public virtual bool isDone => done;
		/// <summary>
		/// progress is only 0 or 1 in this stub, whereas Unity reports values in between while the
		/// operation runs.
		/// </summary>
		public virtual float progress => done ? 1f : 0f;
		internal void Finish() => done = true;
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset => loaded;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		object waitingOn;
		float resumeTime;
		int resumeFrame;
		internal bool atEndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal bool Ready =>
			Time.frameCount >= resumeFrame && Time.time >= resumeTime &&
			(waitingOn is Coroutine c ? c.finished : waitingOn is AsyncOperation op ? op.isDone : true);

		// Runs the routine until its next yield; nested enumerators run at once, inside this step.
		internal void Step()
		{
			atEndOfFrame = false;
			waitingOn = null;
			resumeTime = 0f;
			while (!finished)
			{
				if (owner.destroyed || owner.gameObject.destroyed) { finished = true; return; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); finished = true; return; }
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) finished = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is Coroutine co && co.finished) continue;
				resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame) { atEndOfFrame = true; resumeFrame = Time.frameCount; }
				else if (y is Coroutine || y is AsyncOperation) waitingOn = y;
				return;
			}
		}
	}
}
