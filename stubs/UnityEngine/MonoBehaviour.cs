// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var e = (IEnumerator)Engine.Call(this, methodName, value);
			return e == null ? null : Engine.Start(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.Stop(this, r => r.invoke == null && r.name == methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.routine != null) routine.routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { Engine.Stop(this, r => r.invoke == null && r.stack.Contains(routine)); }
		public void StopAllCoroutines() { Engine.Stop(this, r => r.invoke == null); }

		public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, () => Engine.Call(this, methodName), time); }
		public void CancelInvoke() { Engine.Stop(this, r => r.invoke != null); }
		public void CancelInvoke(string methodName) { Engine.Stop(this, r => r.invoke != null && r.name == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal Engine.Routine routine; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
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

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	/// <summary>
	/// The type argument is ignored, so adding a component here never adds the required one, as
	/// Unity does.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Sets the new object's name to its type name, where Unity leaves it empty.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T { name = typeof(T).Name }; }
		public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t); o.name = t.Name; return o; }
	}
}
