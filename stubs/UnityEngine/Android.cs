// Stand-in for the engine's Android bridge (UnityEngine.AndroidJavaClass/Object): UnityPlayer's
// currentActivity is the activity object the host hands in, and a call runs its public method of
// the same name; a missing one throws, as JNI would.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly object target;

		internal AndroidJavaObject(object target) { this.target = target; }

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			MethodInfo method = target == null ? null : target.GetType().GetMethods()
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
			try { return (T)method.Invoke(target, args); }
			catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.Message); }
		}

		public void Dispose() { }
	}

	public sealed class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>The activity that the host hands the bridge.</summary>
		public static object currentActivity;

		readonly string className;

		public AndroidJavaClass(string className) : base(null) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			if (className != "com.unity3d.player.UnityPlayer" || fieldName != "currentActivity")
				throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
			return (T)(object)new AndroidJavaObject(currentActivity);
		}
	}
}
