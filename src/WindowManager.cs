/*
 * Loads prefabs through the resource loader and caches promises rather than instances. The canvas
 * promise is created once and each window key maps to one promise, so overlapping loads share a
 * single load. Windows wait for the canvas and are then instantiated under its transform; the
 * canvas is kept across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BackOfficeSDK
{
    /// <summary>
    /// Instantiates the canvas once and every window once under it; later loads of the same key
    /// get the same instance.
    /// </summary>
    internal class WindowManager : IWindowManager
    {
        private readonly ResourceLoader _loader;
        private readonly Predicate<int> _loginScreenSplitPredicate;
        private readonly Dictionary<string, Promise<IWindow>> _windowPromises = new Dictionary<string, Promise<IWindow>>();
        private Promise<ICanvasWindow> _canvasPromise;
        private Transform _canvasTransform;

        public WindowManager(ResourceLoader loader, Predicate<int> loginScreenSplitPredicate)
        {
            _loader = loader;
            _loginScreenSplitPredicate = loginScreenSplitPredicate;
        }

        public ICanvasWindow Canvas { get; private set; }

        public IPromise<ICanvasWindow> LoadCanvas()
        {
            if (_canvasPromise == null)
            {
                _canvasPromise = new Promise<ICanvasWindow>();
                _loader.LoadAsync(ViewNames.CANVAS).Done(prefab =>
                {
                    GameObject canvas = UnityEngine.Object.Instantiate(prefab);
                    UnityEngine.Object.DontDestroyOnLoad(canvas);

                    _canvasTransform = canvas.transform;
                    // Canvas stays null until this callback runs, so read it only after LoadCanvas
                    // resolves.
                    Canvas = canvas.GetComponent<ICanvasWindow>();
                    _canvasPromise.Resolve(Canvas);
                });
            }
            return _canvasPromise;
        }

        public IPromise<IWindow> LoadWindow(string key)
        {
            if (!_windowPromises.TryGetValue(key, out Promise<IWindow> promise))
            {
                promise = new Promise<IWindow>();
                // The key is stored before loading finishes, so a second call during loading gets
                // the pending promise instead of starting another load.
                _windowPromises.Add(key, promise);

                LoadCanvas().Done(canvas =>
                {
                    _loader.LoadAsync(key).Done(prefab =>
                    {
                        // _canvasTransform is set by now because this runs after the canvas
                        // promise resolves; false keeps the prefab's local layout rather than its
                        // world position.
                        GameObject window = UnityEngine.Object.Instantiate(prefab, _canvasTransform, false);
                        promise.Resolve(window.GetComponent<IWindow>());
                    });
                });
            }
            return promise;
        }

        public IPromise<T> LoadWindow<T>(string key)
        {
            Promise<T> promise = new Promise<T>();
            // The window component must be a T, or the cast throws inside this callback. Each call
            // makes a new wrapper promise, but they all share the cached window.
            LoadWindow(key).Done(window => promise.Resolve((T)window));
            return promise;
        }

        public bool ShouldLoginScreenBeSplitted(int authButtonsCount)
        {
            return _loginScreenSplitPredicate(authButtonsCount);
        }
    }
}
