// Stand-in for the engine's serializer and asset loading: which fields are serialized,
// Object.Instantiate's deep copy, and Resources, which builds prefabs and ScriptableObjects
// from the JSON files described in the design notes ("Prefab files").
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var request = new ResourceRequest
			{
				m_Path = path,
				m_Type = typeof(T),
				m_CompleteFrame = EngineHost.s_FrameCount + 1,
			};
			EngineHost.s_Loads.Add(request);
			return request;
		}

		internal static Object Load(string path, Type type)
		{
			// Only game objects, components and concrete ScriptableObjects load here, and any
			// other requested type gives null. Unity also loads assets such as textures, audio and
			// text.
			bool wantsGameObject = type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type);
			bool wantsAsset = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract;
			if (!wantsGameObject && !wantsAsset)
			{
				return null;
			}
			var key = (wantsGameObject ? typeof(GameObject) : type).FullName + ":" + path;
			if (!s_Cache.TryGetValue(key, out var loaded) || loaded == null)
			{
				// Files are looked up as JSON under a Resources folder beside the running program,
				// not among the Resources folders of a Unity project.
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				if (!File.Exists(file))
				{
					return null;
				}
				try
				{
					var json = JObject.Parse(File.ReadAllText(file));
					loaded = wantsGameObject ? (Object)new PrefabBuilder(path).Build(json) : new PrefabBuilder(path).BuildAsset(json, type);
				}
				catch (Exception e)
				{
					Debug.LogError($"Resources.Load(\"{path}\"): {e.Message}");
					return null;
				}
				s_Cache[key] = loaded;
			}
			if (loaded is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(loaded) ? loaded : null;
		}

		internal static void ClearCache()
		{
			foreach (var loaded in s_Cache.Values)
			{
				EngineHost.MarkDestroyed(loaded);
			}
			s_Cache.Clear();
		}
	}

	internal static class SerializedFields
	{
		public const int MaxDepth = 10;

		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		public static FieldInfo[] Of(Type type)
		{
			if (!s_Fields.TryGetValue(type, out var fields))
			{
				var found = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (!field.IsInitOnly && !field.IsNotSerialized
							&& (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
							&& IsSerializable(field.FieldType))
						{
							found.Add(field);
						}
					}
				}
				fields = found.ToArray();
				s_Fields.Add(type, fields);
			}
			return fields;
		}

		public static FieldInfo Find(Type type, string name)
		{
			foreach (var field in Of(type))
			{
				if (field.Name == name)
				{
					return field;
				}
			}
			return null;
		}

		public static bool IsSerializable(Type type)
		{
			if (IsSimple(type) || typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type))
			{
				return true;
			}
			var element = ElementType(type);
			if (element != null)
			{
				return ElementType(element) == null && IsSerializable(element);
			}
			return IsPlainClass(type);
		}

		public static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
		}

		public static bool IsObjectReference(Type type)
		{
			return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
		}

		// Element type of an array or a List<T>, else null.
		public static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 ? type.GetElementType() : null;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		// A user type marked [Serializable] that the serializer stores field by field.
		public static bool IsPlainClass(Type type)
		{
			return (type.IsClass || (type.IsValueType && !type.IsPrimitive && !type.IsEnum))
				&& type.IsSerializable && !type.IsAbstract
				&& !typeof(Delegate).IsAssignableFrom(type)
				&& !typeof(Object).IsAssignableFrom(type)
				&& !typeof(UnityEventBase).IsAssignableFrom(type)
				&& !(type.Namespace ?? "").StartsWith("System");
		}

		public static IList NewList(Type type, int count)
		{
			return type.IsArray ? Array.CreateInstance(type.GetElementType(), count) : (IList)Activator.CreateInstance(type);
		}

		public static void SetElement(IList list, int index, object value)
		{
			if (list is Array)
			{
				list[index] = value;
			}
			else
			{
				list.Add(value);
			}
		}

		// What the serializer leaves in a field that holds nothing: "" for strings, empty arrays
		// and lists, new instances of serializable classes and events, null for object references.
		public static object DefaultValue(Type type, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (ElementType(type) != null)
			{
				return NewList(type, 0);
			}
			if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
			{
				return Activator.CreateInstance(type, true);
			}
			if (IsPlainClass(type) && depth < MaxDepth)
			{
				var value = Activator.CreateInstance(type, true);
				FillDefaults(value, depth + 1);
				return value;
			}
			return null;
		}

		public static void FillDefaults(object target, int depth)
		{
			foreach (var field in Of(target.GetType()))
			{
				if (!field.FieldType.IsValueType && field.GetValue(target) == null)
				{
					field.SetValue(target, DefaultValue(field.FieldType, depth));
				}
			}
		}
	}

	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source is null)
			{
				// Anything but a game object or a component throws here. Unity's Instantiate also
				// copies other objects, such as ScriptableObjects.
				throw new ArgumentException($"Instantiate: {original.GetType()} is neither a game object nor a component");
			}
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component component && !(component is Transform))
				{
					CopyFields(component, pair.Value, map, 0);
				}
			}
			bool template = !(parent is null) && parent.gameObject.m_Template;
			if (!template)
			{
				SetTemplate(copy, false);
			}
			copy.m_Transform.AttachTo(parent);
			EngineHost.RefreshTree(copy);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, true);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			map[source.m_Transform] = copy.m_Transform;
			foreach (var component in source.m_Components)
			{
				if (!(component is Transform) && !component.m_Destroyed)
				{
					var clone = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.Attach(clone);
					map[component] = clone;
				}
			}
			foreach (var child in source.m_Transform.m_Children)
			{
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		private static void SetTemplate(GameObject go, bool template)
		{
			go.m_Template = template;
			foreach (var child in go.m_Transform.m_Children)
			{
				SetTemplate(child.gameObject, template);
			}
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (var field in SerializedFields.Of(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
			}
		}

		private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				var reference = value as Object;
				if (reference is null)
				{
					return null;
				}
				return map.TryGetValue(reference, out var mapped) ? mapped : reference;
			}
			if (value == null)
			{
				return SerializedFields.DefaultValue(type, depth);
			}
			if (SerializedFields.IsSimple(type))
			{
				return value;
			}
			var elementType = SerializedFields.ElementType(type);
			if (elementType != null)
			{
				var source = (IList)value;
				var list = SerializedFields.NewList(type, source.Count);
				for (int i = 0; i < source.Count; i++)
				{
					SerializedFields.SetElement(list, i, CopyValue(source[i], elementType, map, depth));
				}
				return list;
			}
			if (value is UnityEventBase unityEvent)
			{
				var copy = (UnityEventBase)Activator.CreateInstance(value.GetType(), true);
				foreach (var call in unityEvent.m_PersistentCalls)
				{
					var target = !(call.target is null) && map.TryGetValue(call.target, out var mapped) ? mapped : call.target;
					copy.m_PersistentCalls.Add(new PersistentCall(target, call.method));
				}
				return copy;
			}
			if (depth >= SerializedFields.MaxDepth)
			{
				return null;
			}
			var clone = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}
	}

	internal sealed class PrefabBuilder
	{
		private const int MaxObjectDepth = 32;
		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		private readonly string m_Path;

		public PrefabBuilder(string path)
		{
			m_Path = path;
		}

		public GameObject Build(JObject json)
		{
			return BuildObject(json, Path.GetFileName(m_Path), null, null, 0);
		}

		public ScriptableObject BuildAsset(JObject json, Type type)
		{
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(m_Path);
			foreach (var property in json.Properties())
			{
				var field = SerializedFields.Find(type, property.Name);
				if (field == null)
				{
					Debug.LogError($"Resources \"{m_Path}\": {type.Name} has no serialized field '{property.Name}'");
					continue;
				}
				field.SetValue(asset, Convert(property.Value, field.FieldType, null, field.Name, 0));
			}
			FillNulls(asset, null, 0);
			return asset;
		}

		private GameObject BuildObject(JObject json, string defaultName, Type defaultComponent, Transform parent, int depth)
		{
			if (depth > MaxObjectDepth)
			{
				throw new InvalidDataException($"objects nested deeper than {MaxObjectDepth} below '{parent?.name}'");
			}
			var go = new GameObject((string)json["name"] ?? defaultName, true);
			if (!(parent is null))
			{
				go.m_Transform.AttachTo(parent);
			}
			if (json["components"] is JArray components)
			{
				foreach (var typeName in components)
				{
					go.AddComponent(FindType((string)typeName));
				}
			}
			if (defaultComponent != null && go.GetComponent(defaultComponent) is null)
			{
				go.AddComponent(defaultComponent);
			}
			if (json["children"] is JArray children)
			{
				foreach (var child in children)
				{
					BuildObject((JObject)child, "GameObject", null, go.m_Transform, depth + 1);
				}
			}
			if (json["fields"] is JObject fields)
			{
				foreach (var property in fields.Properties())
				{
					SetField(go, property.Name, property.Value, depth);
				}
			}
			foreach (var component in go.m_Components.ToArray())
			{
				FillNulls(component, go, depth);
			}
			go.m_ActiveSelf = json["active"]?.Value<bool>() ?? true;
			return go;
		}

		private void SetField(GameObject go, string name, JToken value, int depth)
		{
			bool found = false;
			foreach (var component in go.m_Components.ToArray())
			{
				var field = SerializedFields.Find(component.GetType(), name);
				if (field != null)
				{
					found = true;
					field.SetValue(component, Convert(value, field.FieldType, go, name, depth));
				}
			}
			if (!found)
			{
				Debug.LogError($"Resources \"{m_Path}\": no component of '{go.name}' has a serialized field '{name}'");
			}
		}

		private object Convert(JToken token, Type type, GameObject holder, string fieldName, int depth)
		{
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			if (SerializedFields.IsObjectReference(type))
			{
				if (holder is null)
				{
					throw new InvalidDataException($"field '{fieldName}': an asset cannot refer to scene objects");
				}
				GameObject target;
				if (token.Type == JTokenType.String)
				{
					var path = (string)token;
					target = path == "" || path == "." ? holder : holder.m_Transform.Find(path)?.gameObject;
					if (target is null)
					{
						Debug.LogError($"Resources \"{m_Path}\": field '{fieldName}': no object '{path}' below '{holder.name}'");
						return null;
					}
				}
				else if (token is JObject json)
				{
					var component = type == typeof(GameObject) ? null : type;
					target = BuildObject(json, StripUnderscore(fieldName), component, holder.m_Transform, depth + 1);
				}
				else
				{
					throw new InvalidDataException($"field '{fieldName}': expected a path or an object, got {token.Type}");
				}
				if (type == typeof(GameObject))
				{
					return target;
				}
				var found = target.GetComponent(type);
				if (found is null)
				{
					Debug.LogError($"Resources \"{m_Path}\": field '{fieldName}': '{target.name}' has no {type.Name}");
				}
				return found;
			}
			var elementType = SerializedFields.ElementType(type);
			if (elementType != null)
			{
				if (!(token is JArray array))
				{
					throw new InvalidDataException($"field '{fieldName}': expected an array, got {token.Type}");
				}
				var list = SerializedFields.NewList(type, array.Count);
				for (int i = 0; i < array.Count; i++)
				{
					SerializedFields.SetElement(list, i, Convert(array[i], elementType, holder, fieldName, depth));
				}
				return list;
			}
			if (typeof(UnityEventBase).IsAssignableFrom(type))
			{
				var unityEvent = (UnityEventBase)Activator.CreateInstance(type, true);
				foreach (var method in (JArray)token)
				{
					AddPersistentCall(unityEvent, holder, (string)method, fieldName);
				}
				return unityEvent;
			}
			if (SerializedFields.IsPlainClass(type) && token is JObject values)
			{
				var instance = Activator.CreateInstance(type, true);
				foreach (var property in values.Properties())
				{
					var field = SerializedFields.Find(type, property.Name);
					if (field == null)
					{
						Debug.LogError($"Resources \"{m_Path}\": {type.Name} has no serialized field '{property.Name}'");
						continue;
					}
					field.SetValue(instance, Convert(property.Value, field.FieldType, holder, field.Name, depth));
				}
				return instance;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				throw new InvalidDataException($"field '{fieldName}': {type.Name} values cannot be given in a prefab file");
			}
			return token.ToObject(type);
		}

		// The persistent listener's method is looked up on the components of the holder and then of
		// its parents up to the prefab's root; the nearest one wins.
		private void AddPersistentCall(UnityEventBase unityEvent, GameObject holder, string methodName, string fieldName)
		{
			var arguments = unityEvent.ArgumentTypes;
			for (Transform t = holder?.m_Transform; !(t is null); t = t.m_Parent)
			{
				foreach (var component in t.gameObject.m_Components)
				{
					var method = FindListenerMethod(component.GetType(), methodName, arguments);
					if (method != null)
					{
						unityEvent.m_PersistentCalls.Add(new PersistentCall(component, method));
						return;
					}
				}
			}
			Debug.LogError($"Resources \"{m_Path}\": field '{fieldName}': no component above '{holder?.name}' has a method '{methodName}'");
		}

		private static MethodInfo FindListenerMethod(Type type, string name, Type[] arguments)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var method in t.GetMethods(flags))
				{
					if (method.Name != name)
					{
						continue;
					}
					var parameters = method.GetParameters();
					if (parameters.Length == 0)
					{
						return method;
					}
					if (parameters.Length == arguments.Length)
					{
						bool matches = true;
						for (int i = 0; i < parameters.Length; i++)
						{
							matches &= parameters[i].ParameterType.IsAssignableFrom(arguments[i]);
						}
						if (matches)
						{
							return method;
						}
					}
				}
			}
			return null;
		}

		// Leaves no serialized field empty: object references get a new child named after the
		// field (when there is a holder object), the rest get the serializer's defaults.
		private void FillNulls(object target, GameObject holder, int depth)
		{
			foreach (var field in SerializedFields.Of(target.GetType()))
			{
				var type = field.FieldType;
				var value = field.GetValue(target);
				if (SerializedFields.IsObjectReference(type))
				{
					if (value is Object reference && !(reference is null) || holder is null || type.IsAbstract)
					{
						continue;
					}
					var component = type == typeof(GameObject) ? null : type;
					var child = BuildObject(new JObject(), StripUnderscore(field.Name), component, holder.m_Transform, depth + 1);
					field.SetValue(target, type == typeof(GameObject) ? (object)child : child.GetComponent(type));
					continue;
				}
				if (value == null && !type.IsValueType)
				{
					value = SerializedFields.DefaultValue(type, depth);
					field.SetValue(target, value);
				}
				if (depth >= SerializedFields.MaxDepth || value == null)
				{
					continue;
				}
				if (SerializedFields.IsPlainClass(type))
				{
					FillNulls(value, holder, depth + 1);
					field.SetValue(target, value);
				}
				else if (SerializedFields.ElementType(type) is Type elementType && SerializedFields.IsPlainClass(elementType))
				{
					var list = (IList)value;
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] != null)
						{
							var element = list[i];
							FillNulls(element, holder, depth + 1);
							list[i] = element;
						}
					}
				}
			}
		}

		private static string StripUnderscore(string fieldName)
		{
			return fieldName.TrimStart('_');
		}

		private static Type FindType(string fullName)
		{
			if (!s_Types.TryGetValue(fullName, out var type))
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(fullName, false);
					if (type != null)
					{
						break;
					}
				}
				if (type == null)
				{
					throw new InvalidDataException($"no component type '{fullName}' in the loaded assemblies");
				}
				s_Types.Add(fullName, type);
			}
			return type;
		}
	}
}
