/*
 * Tracks pooled components by their GameObject's active flag. GetFreeOrCreateNew reuses the first
 * inactive one, or calls the factory with the parent and records the result, then activates it.
 * Freeing only deactivates, so the list never shrinks, and the count and search skip freed
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BackOfficeSDK
{
	/// <summary>
	/// Reuses objects made by the factory; an inactive object is free.
	/// </summary>
	internal class ObjectPool<T> where T : Component
	{
		private readonly Func<Transform, T> _factory;
		private readonly List<T> _objects = new List<T>();

		public ObjectPool(Func<Transform, T> factory)
		{
			_factory = factory;
		}

		public T GetFreeOrCreateNew(Transform parent)
		{
			T obj = _objects.FirstOrDefault(o => !o.gameObject.activeSelf);
			if (obj == null)
			{
				obj = _factory(parent);
				_objects.Add(obj);
			}
			else
			{
				// With worldPositionStays false the local position, rotation and scale are kept,
				// so a reused object lays out like a fresh child of the new parent.
				obj.transform.SetParent(parent, false);
			}
			obj.gameObject.SetActive(true);
			return obj;
		}

		public void FreeAll()
		{
			foreach (T obj in _objects)
			{
				FreeObject(obj);
			}
		}

		public void FreeObject(T obj)
		{
			obj.gameObject.SetActive(false);
		}

		public int GetActiveObjectsCount()
		{
			return _objects.Count(o => o.gameObject.activeSelf);
		}

		public T FindActiveObject(Func<T, bool> predicate)
		{
			return _objects.FirstOrDefault(o => o.gameObject.activeSelf && predicate(o));
		}

		public IEnumerable<T> GetAll()
		{
			return _objects;
		}
	}
}
