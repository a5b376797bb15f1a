// Stand-in for the Unity Addressables package (not Unity's code): loads what the host registered, next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None = 0, Succeeded = 1, Failed = 2 }

    internal abstract class AddrOp
    {
        internal object key;
        internal bool done, released;
        internal AsyncOperationStatus status;
        internal Exception error;
        internal abstract void Complete();
    }

    internal sealed class AddrOp<T> : AddrOp
    {
        internal T result;
        internal Func<AddrOp<T>, bool> load; // fills result; false = failed
        internal Action<AsyncOperationHandle<T>> completed;

        internal override void Complete()
        {
            bool ok;
            try { ok = load(this); }
            catch (Exception e) { ok = false; error = e; }
            done = true;
            status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (!ok)
            {
                error ??= new Exception($"InvalidKeyException: No asset found with key '{key}' of type {typeof(T).Name}");
                Debug.LogError(error.Message);
            }
            var h = completed; completed = null;
            try { h?.Invoke(new AsyncOperationHandle<T>(this)); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator, IEngineWaitable
    {
        internal readonly AddrOp<TObject> op;
        internal AsyncOperationHandle(AddrOp<TObject> op) { this.op = op; }

        /// <summary>
        /// A default handle gives default here, and a released one still gives its result, unlike
        /// Addressables, which throws for an invalid handle.
        /// </summary>
        public TObject Result => op == null ? default : op.result;
        public AsyncOperationStatus Status => op == null || !op.done ? AsyncOperationStatus.None : op.status;
        public Exception OperationException => op?.error;
        public bool IsValid() => op != null && !op.released;
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (op == null) return; if (op.done) value?.Invoke(this); else op.completed += value; }
            remove { if (op != null) op.completed -= value; }
        }

        bool IEngineWaitable.EngineDone => op == null || op.done;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => op != null && !op.done;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static AsyncOperationHandle<T> Start<T>(object key, Func<AddrOp<T>, bool> load)
        {
            var op = new AddrOp<T> { key = key, load = load };
            Engine.CountAddressable(key, +1);
            Engine.addrPending.Add(op);
            return new AsyncOperationHandle<T>(op);
        }

        /// <summary>
        /// Only objects the host has registered under exactly this key and of type TObject load
        /// here, unlike Addressables, which resolves keys through its content catalogs.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Start<TObject>(key, op =>
            {
                if (key == null || !Engine.addressables.TryGetValue(key, out var a) || !(a is TObject t)) return false;
                op.result = t;
                return true;
            });

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            Start<IList<TObject>>(key, op =>
            {
                if (key == null || !Engine.addressables.TryGetValue(key, out var a)) return false;
                var list = new List<TObject>();
                if (a is TObject single) list.Add(single);
                else if (a is IList items) { foreach (var i in items) if (i is TObject t) list.Add(t); }
                if (list.Count == 0) return false;
                foreach (var t in list) callback?.Invoke(t);
                op.result = list;
                return true;
            });

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (!handle.IsValid()) { Debug.LogError("Attempting to release an invalid operation handle"); return; }
            handle.op.released = true;
            Engine.CountAddressable(handle.op.key, -1);
        }
    }
}
