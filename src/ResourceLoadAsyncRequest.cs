/*
 * Promise that loads one Unity resource asynchronously. Nothing starts until Load is called, and
 * the promise resolves with the asset when Unity reports completion.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    internal class ResourceLoadAsyncRequest<T> : Promise<T> where T : Object
    {
        private readonly string path;

        public ResourceLoadAsyncRequest(string path)
        {
            this.path = path;
        }

        public void Load()
        {
            var request = Resources.LoadAsync<T>(path);
            request.completed += RequestCompleted;
        }

        private void RequestCompleted(AsyncOperation asyncOperation)
        {
            asyncOperation.completed -= RequestCompleted;
            // The asset is cast with as, so a missing resource, or one of another type, resolves
            // with null and does not throw.
            var request = asyncOperation as ResourceRequest;
            Resolve(request.asset as T);
        }
    }
}
