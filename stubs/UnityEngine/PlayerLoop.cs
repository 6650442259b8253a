// Stand-in for the engine's player loop (UnityEngine): Awake, Start, Update, Invoke, coroutines and
// LateUpdate, found by reflection as the engine's messages are. Frame runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int yieldedFrame;
	}

	/// <summary>
	/// Any yielded value but a WWW, this one included, resumes the routine in the next frame after
	/// Update, unlike Unity, which resumes after WaitForEndOfFrame at the end of the same frame.
	/// </summary>
	public sealed class WaitForEndOfFrame { }

	public static class PlayerLoop
	{
		internal sealed class Invocation
		{
			public readonly MonoBehaviour target;
			public readonly string method;
			public readonly float time;
			public Invocation(MonoBehaviour target, string method, float time) { this.target = target; this.method = method; this.time = time; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;

		/// <summary>True while a coroutine waits or a download is on its way.</summary>
		public static bool Busy { get { return coroutines.Count > 0 || WWW.inFlight > 0; } }

		/// <summary>Empties the scene and sets the clock back to 0.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			coroutines.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			frame = 0;
		}

		/// <summary>Runs one frame that lasts deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			behaviours.RemoveAll(b => b.destroyed);
			MonoBehaviour[] live = behaviours.ToArray();
			foreach (MonoBehaviour b in live)
			{
				if (b.started || !Runs(b)) continue;
				b.started = true;
				IEnumerator routine = Invoke(b, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(b, routine);
			}
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b)) Invoke(b, "Update");
			foreach (Invocation i in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				invokes.Remove(i);
				if (!i.target.destroyed) Invoke(i.target, i.method);
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				// Only a destroyed owner ends its coroutines here, so the routines of a behaviour
				// whose object is inactive keep stepping, unlike Unity, which stops them when the
				// GameObject is deactivated.
				if (c.owner.destroyed) coroutines.Remove(c);
				else if (c.yieldedFrame < frame && Ready(c.routine.Current)) Step(c);
			}
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b)) Invoke(b, "LateUpdate");
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static bool Ready(object waitingFor)
		{
			WWW www = waitingFor as WWW;
			return www == null || www.isDone;
		}

		internal static void Awake(MonoBehaviour b)
		{
			b.awoken = true;
			Invoke(b, "Awake");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine() { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		/// <summary>An exception in a script is logged and the loop goes on, as in the engine.</summary>
		static void Step(Coroutine c)
		{
			c.yieldedFrame = frame;
			bool more = false;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e); }
			if (!more) coroutines.Remove(c);
		}

		/// <summary>Calls a script's method by name, private ones too; false when it has none.</summary>
		internal static bool Call(object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name, value != null);
			if (m == null) return false;
			Run(target, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			return true;
		}

		static object Invoke(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, false);
			return m == null ? null : Run(target, m, null);
		}

		static object Run(object target, MethodInfo m, object[] arguments)
		{
			try { return m.Invoke(target, arguments); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
		}

		static MethodInfo Find(Type type, string name, bool withArgument)
		{
			for (; type != null; type = type.BaseType)
			{
				MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(o => o.Name == name && o.GetParameters().Length <= (withArgument ? 1 : 0))
					.OrderByDescending(o => o.GetParameters().Length).FirstOrDefault();
				if (m != null) return m;
			}
			return null;
		}
	}
}
