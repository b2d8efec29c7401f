// Stand-in for Unity's MonoBehaviour and coroutines (Unity can't be had here): lifecycle messages,
// Invoke/InvokeRepeating, coroutines by name and by IEnumerator, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override void Wake()
		{
			bool first = !awoken;
			awoken = true;
			if (first) Messages.Send(this, "Awake");
			if (!destroyed && enabled && gameObject.activeInHierarchy) Enabled();
		}
		internal override void Enabled() { Messages.Send(this, "OnEnable"); }
		internal override void Disabled() { Messages.Send(this, "OnDisable"); }
		internal override void Sleep()
		{
			base.Sleep();
			StopAllCoroutines();
		}
		internal void DoStart()
		{
			started = true;
			Messages.Send(this, "Start");
		}
		internal override void OnDestroyed()
		{
			if (awoken && IsLive) Disabled();
			if (awoken) Messages.Send(this, "OnDestroy");
			StopAllCoroutines();
			CancelInvoke();
			base.OnDestroyed();
		}

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string method, float time)
		{
			Engine.invokes.Add(new InvokeCall { target = this, method = method, time = Time.time + time });
		}
		public void InvokeRepeating(string method, float time, float repeatRate)
		{
			Engine.invokes.Add(new InvokeCall { target = this, method = method, time = Time.time + time, repeat = Math.Max(repeatRate, 0.0001f) });
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.target == (object)this); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			foreach (var m in Messages.Find(GetType(), method))
			{
				var ps = m.GetParameters();
				if (ps.Length != (value == null ? 0 : 1) && !(value == null && ps.Length == 1)) continue;
				var en = m.Invoke(this, ps.Length == 0 ? new object[0] : new[] { value }) as IEnumerator;
				if (en != null) return Begin(en, method);
			}
			Debug.LogError("Coroutine '" + method + "' couldn't be started!");
			return null;
		}

		Coroutine Begin(IEnumerator routine, string name)
		{
			var co = new Coroutine(this, routine, name);
			// The error message puts the coroutine's method name where the object's name goes,
			// which is empty for a routine started from an IEnumerator; Unity names the game
			// object there.
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); co.done = true; return co; }
			Engine.coroutines.Add(co);
			co.Step();
			if (co.done) Engine.coroutines.Remove(co);
			return co;
		}

		public void StopCoroutine(string method)
		{
			foreach (var co in Engine.coroutines.Where(c => c.owner == (object)this && c.name == method).ToList()) { co.done = true; Engine.coroutines.Remove(co); }
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in Engine.coroutines.Where(c => c.owner == (object)this && c.Root == routine).ToList()) { co.done = true; Engine.coroutines.Remove(co); }
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.done = true;
			Engine.coroutines.Remove(routine);
		}
		public void StopAllCoroutines()
		{
			foreach (var co in Engine.coroutines.Where(c => c.owner == (object)this).ToList()) { co.done = true; Engine.coroutines.Remove(co); }
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string name;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator Root;
		float resumeAt = -1;
		int lastFrame = -1;
		CustomYieldInstruction waitFor;
		Coroutine waitCo;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner; this.name = name; Root = routine;
			stack.Push(routine);
		}

		internal bool Waiting()
		{
			if (lastFrame == Engine.FrameCount) return true;
			if (resumeAt >= 0 && Time.time < resumeAt - 1e-5f) return true;
			if (waitFor != null && waitFor.keepWaiting) return true;
			if (waitCo != null && !waitCo.done) return true;
			return false;
		}

		// Runs the routine to its next yield.
		internal void Step()
		{
			lastFrame = Engine.FrameCount;
			resumeAt = -1; waitFor = null; waitCo = null;
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Log("Exception: " + e); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				var cur = top.Current;
				var ws = cur as WaitForSeconds;
				if (ws != null) { resumeAt = Time.time + ws.seconds; return; }
				var cy = cur as CustomYieldInstruction;
				if (cy != null) { waitFor = cy; return; }
				var co = cur as Coroutine;
				if (co != null) { waitCo = co; return; }
				var en = cur as IEnumerator;
				if (en != null) { stack.Push(en); continue; }
				// Any other yielded value, null included, only holds the routine until a later
				// frame here, whereas Unity waits for an AsyncOperation to finish and resumes
				// WaitForEndOfFrame and WaitForFixedUpdate at their own points in the frame.
				return;
			}
			done = true;
		}
	}
}
