// Stand-in for the engine's player loop: EngineHost runs frames (loads, web requests, Update,
// coroutines) and calls the life-cycle methods; a host program or a test drives time through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<ResourceRequest> s_Loads = new List<ResourceRequest>();
		internal static readonly List<UnityWebRequestAsyncOperation> s_WebRequests = new List<UnityWebRequestAsyncOperation>();
		internal static int s_FrameCount;
		internal static bool s_InFrame;
		internal static bool s_InEndOfFrame;
		private static HashSet<KeyCode> s_KeysNextFrame = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_KeysThisFrame = new HashSet<KeyCode>();
		private static readonly Dictionary<Type, LifeCycle> s_LifeCycles = new Dictionary<Type, LifeCycle>();

		public static List<string> OpenedUrls { get; } = new List<string>();

		public static List<string> OpenedApps { get; } = new List<string>();

		public static IReadOnlyList<GameObject> RootObjects
		{
			get { return s_Roots.ToArray(); }
		}

		public static bool HasPendingWork
		{
			get { return s_Loads.Count > 0 || s_WebRequests.Count > 0 || s_Coroutines.Count > 0; }
		}

		public static void PressKey(KeyCode key)
		{
			s_KeysNextFrame.Add(key);
		}

		internal static bool IsKeyDown(KeyCode key)
		{
			return s_KeysThisFrame.Contains(key);
		}

		public static void RunFrame()
		{
			if (s_InFrame)
			{
				throw new InvalidOperationException("RunFrame called from inside a frame");
			}
			s_FrameCount++;
			s_InFrame = true;
			s_KeysThisFrame = s_KeysNextFrame;
			s_KeysNextFrame = new HashSet<KeyCode>();
			try
			{
				foreach (var load in s_Loads.ToArray())
				{
					if (load.m_CompleteFrame <= s_FrameCount)
					{
						s_Loads.Remove(load);
						load.LoadAndComplete();
					}
				}
				foreach (var operation in s_WebRequests.ToArray())
				{
					if (operation.webRequest.IsAnswered)
					{
						s_WebRequests.Remove(operation);
						operation.webRequest.Finish();
						operation.Complete();
					}
				}
				foreach (var behaviour in CollectUpdaters())
				{
					if (behaviour.m_EnabledState && !behaviour.m_Destroyed)
					{
						Call(behaviour, LifeCycleOf(behaviour.GetType()).Update);
					}
				}
				foreach (var coroutine in s_Coroutines.ToArray())
				{
					if (coroutine.IsDueNow())
					{
						coroutine.Step();
					}
				}
				s_InEndOfFrame = true;
				foreach (var coroutine in s_Coroutines.ToArray())
				{
					if (coroutine.IsDueAtEndOfFrame())
					{
						coroutine.Step();
					}
				}
			}
			finally
			{
				s_InEndOfFrame = false;
				s_InFrame = false;
				s_KeysThisFrame.Clear();
			}
		}

		public static bool RunUntilIdle(TimeSpan timeout)
		{
			var watch = Stopwatch.StartNew();
			RunFrame();
			RunFrame();
			while (HasPendingWork)
			{
				if (watch.Elapsed > timeout)
				{
					return false;
				}
				Thread.Sleep(1);
				RunFrame();
			}
			return true;
		}

		public static void Reset()
		{
			foreach (var root in s_Roots.ToArray())
			{
				MarkDestroyed(root);
			}
			s_Roots.Clear();
			Resources.ClearCache();
			foreach (var coroutine in s_Coroutines.ToArray())
			{
				coroutine.Stop();
			}
			s_Coroutines.Clear();
			s_Loads.Clear();
			s_WebRequests.Clear();
			s_KeysNextFrame.Clear();
			s_KeysThisFrame.Clear();
			OpenedUrls.Clear();
			OpenedApps.Clear();
			Screen.ResetToDefaults();
			Application.platform = RuntimePlatform.LinuxEditor;
			PlayerPrefs.Forget();
			s_FrameCount = 0;
		}

		internal static void MarkDestroyed(Object obj)
		{
			obj.m_Destroyed = true;
			if (obj is GameObject go)
			{
				foreach (var component in go.m_Components)
				{
					component.m_Destroyed = true;
					if (component is MonoBehaviour behaviour)
					{
						behaviour.StopAllCoroutines();
					}
				}
				foreach (var child in go.m_Transform.m_Children.ToArray())
				{
					MarkDestroyed(child.gameObject);
				}
			}
		}

		// Brings the life-cycle state of every component below go in line with activeInHierarchy.
		// Callbacks may change the hierarchy again; each component is checked when it is reached.
		internal static void RefreshTree(GameObject go)
		{
			if (go.m_Destroyed)
			{
				return;
			}
			foreach (var component in go.m_Components.ToArray())
			{
				RefreshComponent(component);
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
			{
				RefreshTree(child.gameObject);
			}
		}

		internal static void RefreshComponent(Component component)
		{
			if (component.m_Destroyed || !(component is MonoBehaviour behaviour))
			{
				return;
			}
			var lifeCycle = LifeCycleOf(component.GetType());
			if (!behaviour.m_Awoken && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.m_Awoken = true;
				Call(behaviour, lifeCycle.Awake);
			}
			bool active = behaviour.gameObject.activeInHierarchy;
			bool enabled = active && behaviour.enabled && !behaviour.m_Destroyed;
			if (enabled && !behaviour.m_EnabledState)
			{
				behaviour.m_EnabledState = true;
				Call(behaviour, lifeCycle.OnEnable);
			}
			else if (!enabled && behaviour.m_EnabledState)
			{
				behaviour.m_EnabledState = false;
				Call(behaviour, lifeCycle.OnDisable);
			}
			if (!active)
			{
				behaviour.StopAllCoroutines();
			}
		}

		private static List<MonoBehaviour> CollectUpdaters()
		{
			var found = new List<MonoBehaviour>();
			foreach (var root in s_Roots.ToArray())
			{
				CollectUpdaters(root, found);
			}
			return found;
		}

		private static void CollectUpdaters(GameObject go, List<MonoBehaviour> found)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (var component in go.m_Components)
			{
				if (component is MonoBehaviour behaviour && behaviour.m_EnabledState && LifeCycleOf(behaviour.GetType()).Update != null)
				{
					found.Add(behaviour);
				}
			}
			foreach (var child in go.m_Transform.m_Children)
			{
				CollectUpdaters(child.gameObject, found);
			}
		}

		private static void Call(Component component, MethodInfo method)
		{
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(component, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
		}

		internal static void LogException(Exception e)
		{
			// Exceptions from callbacks, coroutines and completion handlers end up here as one
			// error message of type, message and stack trace; Unity logs such exceptions as
			// entries of type LogType.Exception.
			Debug.LogError($"{e.GetType().FullName}: {e.Message}\n{e.StackTrace}");
		}

		private static LifeCycle LifeCycleOf(Type type)
		{
			if (!s_LifeCycles.TryGetValue(type, out var lifeCycle))
			{
				lifeCycle = new LifeCycle
				{
					Awake = FindMethod(type, "Awake"),
					OnEnable = FindMethod(type, "OnEnable"),
					OnDisable = FindMethod(type, "OnDisable"),
					Update = FindMethod(type, "Update"),
				};
				s_LifeCycles.Add(type, lifeCycle);
			}
			return lifeCycle;
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
				if (method != null)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>
		/// Only Awake, OnEnable, OnDisable and Update are looked up and called, so Start,
		/// LateUpdate, FixedUpdate and OnDestroy never run under this host; Unity calls each of
		/// them on a MonoBehaviour that declares it.
		/// </summary>
		private sealed class LifeCycle
		{
			public MethodInfo Awake;
			public MethodInfo OnEnable;
			public MethodInfo OnDisable;
			public MethodInfo Update;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour m_Owner;
		private readonly IEnumerator m_Routine;
		private bool m_AtEndOfFrame;
		private int m_ResumeFrame;
		private bool m_Finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal bool IsDueNow()
		{
			return !m_Finished && !m_AtEndOfFrame && m_ResumeFrame <= EngineHost.s_FrameCount;
		}

		internal bool IsDueAtEndOfFrame()
		{
			return !m_Finished && m_AtEndOfFrame && m_ResumeFrame <= EngineHost.s_FrameCount;
		}

		// Runs to the next yield: null resumes next frame, WaitForEndOfFrame at the end of this one.
		internal void Step()
		{
			bool moved;
			try
			{
				moved = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				EngineHost.LogException(e);
				Stop();
				return;
			}
			if (m_Finished)
			{
				return;
			}
			if (!moved)
			{
				Stop();
				return;
			}
			// Any other yielded value, such as WaitForSeconds, an AsyncOperation or another
			// Coroutine, just resumes on the next frame here; Unity waits for the time to pass or
			// for that operation or coroutine to finish.
			m_AtEndOfFrame = m_Routine.Current is WaitForEndOfFrame;
			m_ResumeFrame = m_AtEndOfFrame && EngineHost.s_InFrame && !EngineHost.s_InEndOfFrame
				? EngineHost.s_FrameCount
				: EngineHost.s_FrameCount + 1;
		}

		internal void Stop()
		{
			m_Finished = true;
			m_Owner.m_Coroutines.Remove(this);
			EngineHost.s_Coroutines.Remove(this);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private Action<AsyncOperation> m_Completed;

		public bool isDone { get; private set; }

		// As in the engine, a handler added after completion runs at once.
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
				{
					value(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove
			{
				m_Completed -= value;
			}
		}

		internal void Complete()
		{
			isDone = true;
			var handlers = m_Completed;
			m_Completed = null;
			if (handlers == null)
			{
				return;
			}
			foreach (Action<AsyncOperation> handler in handlers.GetInvocationList())
			{
				try
				{
					handler(this);
				}
				catch (Exception e)
				{
					EngineHost.LogException(e);
				}
			}
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal int m_CompleteFrame;
		internal string m_Path;
		internal Type m_Type;

		public Object asset { get; private set; }

		internal void LoadAndComplete()
		{
			asset = Resources.Load(m_Path, m_Type);
			Complete();
		}
	}
}
