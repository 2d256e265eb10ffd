// Stand-in for the engine's object model: objects, game objects, components, transforms and the
// attributes that the SDK puts on its components. Life-cycle calls go through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string m_Name;
		internal bool m_Destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null);
		}

		/// <summary>
		/// worldPositionStays is ignored here, since this stub keeps no positions. In Unity it
		/// decides whether the copy keeps its world position or its local one under the new parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent);
		}

		/// <summary>
		/// The body is empty here, so the object stays where it is. In Unity the object is moved so
		/// that loading a new scene does not destroy it.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null || x.m_Destroyed;
			bool yNull = y is null || y.m_Destroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return !(obj is null) && !obj.m_Destroyed;
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return $"{name} ({GetType().FullName})";
		}
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly RectTransform m_Transform;
		internal bool m_ActiveSelf = true;
		// Prefab templates live outside the scene: never active, never awoken.
		internal bool m_Template;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_Template = template;
			// Every game object gets a RectTransform here. In Unity a new game object gets a plain
			// Transform, and a RectTransform is used for UI objects.
			m_Transform = new RectTransform();
			Attach(m_Transform);
			if (!template)
			{
				EngineHost.s_Roots.Add(this);
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf || m_Template)
				{
					return false;
				}
				var parent = m_Transform.m_Parent;
				return parent is null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			m_ActiveSelf = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed)
			{
				throw new InvalidOperationException($"AddComponent on the destroyed object '{name}'");
			}
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				throw new ArgumentException($"AddComponent: {componentType} is not a concrete component type");
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (require.m_Type != null && GetComponent(require.m_Type) is null)
				{
					AddComponent(require.m_Type);
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			EngineHost.RefreshComponent(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
		}

		public T GetComponent<T>()
		{
			foreach (var component in m_Components)
			{
				if (component is T found && !component.m_Destroyed)
				{
					return found;
				}
			}
			return default;
		}

		internal Component GetComponent(Type type)
		{
			foreach (var component in m_Components)
			{
				if (type.IsInstanceOfType(component) && !component.m_Destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (var component in m_Components)
			{
				if (component is T match && !component.m_Destroyed)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_EnabledState;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject?.m_Transform; }
		}

		public override string name
		{
			get { return m_GameObject is null ? base.name : m_GameObject.name; }
			set
			{
				if (m_GameObject is null)
				{
					base.name = value;
				}
				else
				{
					m_GameObject.name = value;
				}
			}
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (!(m_GameObject is null))
				{
					EngineHost.RefreshComponent(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new ArgumentNullException(nameof(routine));
			}
			if (m_Destroyed || m_GameObject is null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			m_Coroutines.Add(coroutine);
			EngineHost.s_Coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (var coroutine in m_Coroutines.ToArray())
			{
				coroutine.Stop();
			}
		}
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		/// <summary>
		/// worldPositionStays is ignored here, since no position, rotation or scale is kept. In
		/// Unity, true keeps the world pose and false keeps the local one.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (ReferenceEquals(parent, m_Parent))
			{
				return;
			}
			for (var p = parent; !(p is null); p = p.m_Parent)
			{
				if (ReferenceEquals(p, this))
				{
					Debug.LogError($"SetParent: '{parent.name}' is below '{name}'");
					return;
				}
			}
			Detach();
			AttachTo(parent);
			EngineHost.RefreshTree(gameObject);
		}

		internal void Detach()
		{
			if (m_Parent is null)
			{
				EngineHost.s_Roots.Remove(gameObject);
			}
			else
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = null;
		}

		internal void AttachTo(Transform parent)
		{
			m_Parent = parent;
			if (!(parent is null))
			{
				parent.m_Children.Add(this);
			}
			else if (!gameObject.m_Template && !gameObject.m_Destroyed)
			{
				EngineHost.s_Roots.Add(gameObject);
			}
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public Transform Find(string path)
		{
			var current = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var child in current.m_Children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next is null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public void SetAsLastSibling()
		{
			var siblings = m_Parent is null ? null : m_Parent.m_Children;
			if (siblings == null)
			{
				if (EngineHost.s_Roots.Remove(gameObject))
				{
					EngineHost.s_Roots.Add(gameObject);
				}
				return;
			}
			siblings.Remove(this);
			siblings.Add(this);
		}
	}

	/// <summary>
	/// This class has none of the anchor, pivot or size members of Unity's RectTransform. It only
	/// marks the type of the transform that every game object carries.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type;

		public RequireComponent(Type requiredComponent)
		{
			m_Type = requiredComponent;
		}
	}
}
