// Stand-in for Unity's Coroutine (engine, not rebuilt): an enumerator stepped by the Engine once a frame, waiting on what it yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs its routine through a stack of nested enumerators. The Engine asks Ready after Update
	/// and again at end of frame, then Step runs the routine to its next yield, which sets the next
	/// wait.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		int resumeFrame;
		double resumeTime;
		bool atEndOfFrame;
		Func<bool> until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (done || atEndOfFrame != endOfFrame || Engine.frame < resumeFrame)
				return false;
			return Engine.time + 1e-5 >= resumeTime && (until == null || until());
		}

		// Runs the routine to its next yield; a yielded enumerator runs nested, in place.
		internal void Step()
		{
			while (!done) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					more = false;
					stack.Clear();
				}
				if (done)
					return;
				if (!more) {
					if (stack.Count > 0)
						stack.Pop();
					if (stack.Count == 0) {
						done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					stack.Push((IEnumerator)y);
					continue;
				}
				WaitOn(y);
				return;
			}
		}

		void WaitOn(object y)
		{
			resumeFrame = Engine.frame + 1;
			resumeTime = 0;
			atEndOfFrame = false;
			until = null;
			if (y is WaitForSeconds) {
				resumeTime = Engine.time + ((WaitForSeconds)y).seconds;
			} else if (y is WaitForEndOfFrame) {
				atEndOfFrame = true;
				if (Engine.inFrame && !Engine.pastEndOfFrame)
					resumeFrame = Engine.frame;
			} else if (y is Coroutine) {
				Coroutine other = (Coroutine)y;
				resumeFrame = Engine.frame;
				until = delegate { return other.done; };
			} else if (y is WWW) {
				WWW www = (WWW)y;
				until = delegate { return www.isDone; };
			} else if (y is ResourceRequest) {
				ResourceRequest request = (ResourceRequest)y;
				until = delegate { return request.isDone; };
			}
		}
	}
}
