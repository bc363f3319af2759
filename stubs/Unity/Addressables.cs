// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement):
// no asset bundles or catalogs exist here, so an asset load succeeds in the next frame with a blank placeholder
// (a GameObject prefab, a Sprite over a blank texture, a blank Texture2D), the same one for the same key; a
// remote catalog load fails, since nothing is downloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<(Type, string), object> assets = new Dictionary<(Type, string), object>();
        static readonly List<Action> due = new List<Action>();

        static Addressables() { Engine.BeforeFrame += CompleteDue; }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Later(AsyncOperationStatus.Succeeded, (TObject)Placeholder(typeof(TObject), key?.ToString() ?? ""));

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath)
        {
            Debug.LogError("Unable to load content catalog from " + catalogPath + ": no remote content here");
            return Later(AsyncOperationStatus.Failed, default(IResourceLocator));
        }

        static object Placeholder(Type type, string key)
        {
            if (assets.TryGetValue((type, key), out var asset)) return asset;
            if (type == typeof(GameObject)) asset = Engine.NewPrefab(key);
            else if (type == typeof(Texture2D)) asset = new Texture2D(2, 2) { name = key };
            else if (type == typeof(Sprite))
            {
                var sprite = Sprite.Create(new Texture2D(2, 2) { name = key }, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
                sprite.name = key;
                asset = sprite;
            }
            return assets[(type, key)] = asset;
        }

        static AsyncOperationHandle<TObject> Later<TObject>(AsyncOperationStatus status, TObject result)
        {
            var op = new AsyncOperationHandle<TObject>.Operation();
            due.Add(() => op.Finish(status, result));
            return new AsyncOperationHandle<TObject>(op);
        }

        static void CompleteDue()
        {
            var now = due.ToArray();
            due.Clear();
            foreach (var finish in now)
            {
                try { finish(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>A load in progress; as a yield instruction it waits until done.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal sealed class Operation
        {
            public AsyncOperationStatus status;
            public TObject result;
            public readonly TaskCompletionSource<TObject> source = new TaskCompletionSource<TObject>();
            public Action<AsyncOperationHandle<TObject>> completed;

            public void Finish(AsyncOperationStatus s, TObject r)
            {
                status = s;
                result = r;
                source.SetResult(r);
                completed?.Invoke(new AsyncOperationHandle<TObject>(this));
            }
        }

        readonly Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }

        public AsyncOperationStatus Status => op.status;
        public TObject Result => op.result;
        public bool IsDone => op.status != AsyncOperationStatus.None;
        public Task<TObject> Task => op.source.Task;

        /// <summary>Fires when the load finishes; at once for a handler added after that.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value(this); else op.completed += value; }
            remove { op.completed -= value; }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
