// Stand-in for the engine's UnityEngine.Events: events with runtime listeners and with the
// persistent listeners that prefab files set (called first, skipped when their target is gone).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	internal sealed class PersistentCall
	{
		public readonly Object target;
		public readonly MethodInfo method;

		public PersistentCall(Object target, MethodInfo method)
		{
			this.target = target;
			this.method = method;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		internal abstract Type[] ArgumentTypes { get; }

		internal void InvokePersistent(object[] arguments)
		{
			foreach (var call in m_PersistentCalls.ToArray())
			{
				if (call.target == null)
				{
					continue;
				}
				try
				{
					// A persistent call here gets either nothing or the event's own arguments;
					// Unity can also give a persistent call a fixed argument stored with it in the
					// serialized event.
					call.method.Invoke(call.target, call.method.GetParameters().Length == 0 ? null : arguments);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		internal override Type[] ArgumentTypes
		{
			get { return Type.EmptyTypes; }
		}

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke()
		{
			InvokePersistent(null);
			foreach (UnityAction listener in m_Listeners.ToArray())
			{
				listener();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		internal override Type[] ArgumentTypes
		{
			get { return new[] { typeof(T0) }; }
		}

		public void AddListener(UnityAction<T0> call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> listener in m_Listeners.ToArray())
			{
				listener(arg0);
			}
		}
	}
}
