/*
 * Loads prefabs by key through the mapper and caches one request per key, so repeated calls share
 * a single load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BackOfficeSDK
{
	internal class ResourceLoader
	{
		private readonly IResourceMapper _mapper;
		private readonly Dictionary<string, ResourceLoadAsyncRequest<GameObject>> _viewLoadPromises =
				new Dictionary<string, ResourceLoadAsyncRequest<GameObject>>();
		
		public ResourceLoader(IResourceMapper mapper)
		{
			_mapper = mapper;
		}

		public IPromise<GameObject> LoadAsync(string key)
		{
			if (!_viewLoadPromises.TryGetValue(key, out ResourceLoadAsyncRequest<GameObject> promise))
			{
				string path = _mapper.GetResourcePath(key);
				promise = new ResourceLoadAsyncRequest<GameObject>(path);
				// The load starts before caching and only on the first call; later callers get the
				// same promise, whether or not it has finished.
				promise.Load();
				_viewLoadPromises.Add(key, promise);
			}
			return promise;
		}
	}
}
