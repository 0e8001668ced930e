// Stand-in for strange.io's injection, commands, views and context: [Inject] property injection,
// bindings to values, singletons and implementations, signals bound to commands (the command gets
// the signal's values injected by type), and views that register with the context when they wake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
	public InjectAttribute() { }
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstruct : Attribute { }

namespace strange.extensions.injector.api
{
	public class InjectionException : Exception { public InjectionException(string m) : base(m) { } }
}

namespace strange.extensions.injector.impl
{
	using strange.extensions.injector.api;

	public class InjectionBinding
	{
		internal Type implementation;
		internal object value;
		internal bool singleton;
		public InjectionBinding To<T>() { implementation = typeof(T); return this; }
		public InjectionBinding To(Type t) { implementation = t; return this; }
		public InjectionBinding ToValue(object o) { value = o; singleton = true; return this; }
		public InjectionBinding ToSingleton() { singleton = true; return this; }
	}

	public class InjectionBinder
	{
		readonly Dictionary<Type, InjectionBinding> bindings = new Dictionary<Type, InjectionBinding>();

		public InjectionBinding Bind<T>() { return Bind(typeof(T)); }
		public InjectionBinding Bind(Type t)
		{
			InjectionBinding b;
			if (!bindings.TryGetValue(t, out b)) bindings[t] = b = new InjectionBinding { implementation = t };
			return b;
		}

		public T GetInstance<T>() { return (T)GetInstance(typeof(T)); }
		public object GetInstance(Type t)
		{
			InjectionBinding b;
			if (!bindings.TryGetValue(t, out b)) throw new InjectionException("No binding for " + t.FullName);
			if (b.value != null) return b.value;
			var o = Activator.CreateInstance(b.implementation);
			if (b.singleton) b.value = o;
			InjectInto(o);
			return o;
		}

		/// <summary>Sets every [Inject] member of the object, from the given values by type first, then the bindings.</summary>
		public void InjectInto(object target, IDictionary<Type, object> values = null)
		{
			for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
				foreach (var m in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!m.IsDefined(typeof(InjectAttribute), true)) continue;
					var p = m as PropertyInfo;
					var f = m as FieldInfo;
					var t = p != null ? p.PropertyType : f.FieldType;
					object v;
					if (values == null || !values.TryGetValue(t, out v))
					{
						try { v = GetInstance(t); }
						catch (InjectionException e) { throw new InjectionException(e.Message + ", asked by " + target.GetType().Name + "." + m.Name); }
					}
					if (p != null) p.SetValue(target, v); else f.SetValue(target, v);
				}
			foreach (var m in target.GetType().GetMethods().Where(x => x.IsDefined(typeof(PostConstruct), true)))
				m.Invoke(target, null);
		}
	}
}

namespace strange.extensions.command.impl
{
	using strange.extensions.injector.impl;

	public class Command
	{
		[Inject] public InjectionBinder injectionBinder { get; set; }
		public virtual void Execute() { }
		/// <summary>
		/// Retain and Release do nothing, so every command counts as finished once Execute returns,
		/// unlike strange, where Retain keeps it alive until Release.
		/// </summary>
		public void Retain() { }
		public void Release() { }
	}

	public class CommandBinding
	{
		internal readonly List<Type> commands = new List<Type>();
		public CommandBinding To<T>() where T : Command { commands.Add(typeof(T)); return this; }
	}

	public class SignalCommandBinder
	{
		readonly InjectionBinder injectionBinder;
		readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();
		public SignalCommandBinder(InjectionBinder injectionBinder) { this.injectionBinder = injectionBinder; }

		/// <summary>Binds the signal as a singleton whose dispatch runs the commands.</summary>
		public CommandBinding Bind<T>() where T : BaseSignal
		{
			CommandBinding b;
			if (bindings.TryGetValue(typeof(T), out b)) return b;
			bindings[typeof(T)] = b = new CommandBinding();
			// Unlike strange, which binds the signal as a singleton by itself, this stub fetches
			// it from the injection binder. That call throws InjectionException if the signal type
			// has no binding there yet, and the instance is kept only if that binding is a
			// singleton.
			var signal = (BaseSignal)injectionBinder.GetInstance(typeof(T));
			signal.BaseListener += Run;
			return b;
		}

		void Run(IBaseSignal signal, object[] args)
		{
			CommandBinding b;
			if (!bindings.TryGetValue(signal.GetType(), out b)) return;
			var types = signal.GetTypes();
			var values = new Dictionary<Type, object>();
			for (int i = 0; i < types.Count && i < args.Length; i++) values[types[i]] = args[i];
			foreach (var t in b.commands.ToList())
			{
				var command = (Command)Activator.CreateInstance(t);
				injectionBinder.InjectInto(command, values);
				command.Execute();
			}
		}
	}
}

namespace strange.extensions.context.impl
{
	using strange.extensions.command.impl;
	using strange.extensions.injector.impl;
	using strange.extensions.mediation.impl;
	using UnityEngine;

	public class ContextView : MonoBehaviour
	{
		public Context context { get; set; }
	}

	public class Context
	{
		public static Context firstContext;
		public readonly InjectionBinder injectionBinder = new InjectionBinder();
		public readonly SignalCommandBinder commandBinder;

		public Context(object view)
		{
			if (firstContext == null) firstContext = this;
			commandBinder = new SignalCommandBinder(injectionBinder);
			injectionBinder.Bind<InjectionBinder>().ToValue(injectionBinder);
			var cv = view as ContextView;
			if (cv != null) cv.context = this;
		}

		public virtual Context Start()
		{
			mapBindings();
			return this;
		}

		protected virtual void mapBindings() { }

		/// <summary>Registers the views below it first, then injects the view and tells it that it is registered.</summary>
		public virtual void AddView(View view)
		{
			if (view.registeredWithContext) return;
			view.registeredWithContext = true;
			foreach (var child in view.GetComponentsInChildren<View>(true).Reverse())
				if (child != view) AddView(child);
			injectionBinder.InjectInto(view);
			view.OnViewRegistered();
		}

		public virtual void RemoveView(View view)
		{
			if (!view.registeredWithContext) return;
			view.registeredWithContext = false;
			view.OnViewRemoved();
		}

		public void OnRemove()
		{
			if (firstContext == this) firstContext = null;
		}
	}
}

namespace strange.extensions.mediation.impl
{
	using strange.extensions.context.impl;
	using UnityEngine;

	public class View : MonoBehaviour
	{
		public bool registeredWithContext { get; set; }

		protected virtual void Awake() { if (!registeredWithContext) bubbleToContext(true); }
		protected virtual void Start() { if (!registeredWithContext) bubbleToContext(true); }
		protected virtual void OnDestroy() { bubbleToContext(false); }

		protected void bubbleToContext(bool toAdd)
		{
			Context context = null;
			for (var t = transform; t != null && context == null; t = t.parent)
			{
				var cv = t.GetComponent<ContextView>();
				if (cv != null) context = cv.context;
			}
			if (context == null) context = Context.firstContext;
			if (context == null) return;
			if (toAdd) context.AddView(this); else context.RemoveView(this);
		}

		protected internal virtual void OnViewRegistered() { }
		protected internal virtual void OnViewRemoved() { }
	}
}
namespace strange.extensions.command.api { internal static class Namespace { } }
namespace strange.extensions.context.api { internal static class Namespace { } }
