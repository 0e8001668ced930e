// Stand-in for strange.io's signals: listeners, and a base hook through which
// the context's command binder runs the commands bound to a signal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace strange.extensions.signal.api
{
	public interface IBaseSignal
	{
		void Dispatch(object[] args);
		List<Type> GetTypes();
	}
}

namespace strange.extensions.signal.impl
{
	using strange.extensions.signal.api;

	public class BaseSignal : IBaseSignal
	{
		internal Action<IBaseSignal, object[]> BaseListener;
		public void Dispatch(object[] args) { if (BaseListener != null) BaseListener(this, args); }
		public virtual List<Type> GetTypes() { return new List<Type>(); }

		internal static void Add<T>(List<T> list, T listener) { if (!list.Contains(listener)) list.Add(listener); }
		internal static void Run<T>(List<T> listeners, Action<T> call)
		{
			foreach (var l in listeners.ToList()) call(l);
		}
	}

	public class Signal : BaseSignal
	{
		readonly List<Action> listeners = new List<Action>();
		public void AddListener(Action a) { Add(listeners, a); }
		public void RemoveListener(Action a) { listeners.Remove(a); }
		public void Dispatch() { Run(listeners, l => l()); Dispatch(new object[0]); }
	}

	public class Signal<T> : BaseSignal
	{
		readonly List<Action<T>> listeners = new List<Action<T>>();
		public void AddListener(Action<T> a) { Add(listeners, a); }
		public void RemoveListener(Action<T> a) { listeners.Remove(a); }
		public void Dispatch(T a) { Run(listeners, l => l(a)); Dispatch(new object[] { a }); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T) }; }
	}

	public class Signal<T, U> : BaseSignal
	{
		readonly List<Action<T, U>> listeners = new List<Action<T, U>>();
		public void AddListener(Action<T, U> a) { Add(listeners, a); }
		public void RemoveListener(Action<T, U> a) { listeners.Remove(a); }
		public void Dispatch(T a, U b) { Run(listeners, l => l(a, b)); Dispatch(new object[] { a, b }); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U) }; }
	}

	public class Signal<T, U, V> : BaseSignal
	{
		readonly List<Action<T, U, V>> listeners = new List<Action<T, U, V>>();
		public void AddListener(Action<T, U, V> a) { Add(listeners, a); }
		public void RemoveListener(Action<T, U, V> a) { listeners.Remove(a); }
		public void Dispatch(T a, U b, V c) { Run(listeners, l => l(a, b, c)); Dispatch(new object[] { a, b, c }); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V) }; }
	}

	public class Signal<T, U, V, W> : BaseSignal
	{
		readonly List<Action<T, U, V, W>> listeners = new List<Action<T, U, V, W>>();
		public void AddListener(Action<T, U, V, W> a) { Add(listeners, a); }
		public void RemoveListener(Action<T, U, V, W> a) { listeners.Remove(a); }
		public void Dispatch(T a, U b, V c, W d) { Run(listeners, l => l(a, b, c, d)); Dispatch(new object[] { a, b, c, d }); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V), typeof(W) }; }
	}
}
