/*
 * Lends out paired offscreen views and models from shared pools to a fixed number of concurrent
 * renders, through one lazily created process-wide instance. A semaphore caps how many pairs are
 * out at once, and a lock guards the pools. When the render or model manager reports it is no
 * longer available, the matching pool is disposed and set to null. From then on, acquisitions get
 * an empty resource and released objects are disposed instead of pooled.
 */
using System;
using System.Linq;
using System.Threading;
using Rig.Interop;
using Rig.Interop.Wpf;

namespace Rig.RenderFarm.Core
{
    sealed class RenderingResourceManager : IDisposable
    {
        private static readonly object _instanceLock = new object();
        private static RenderingResourceManager _instance;
        private Semaphore _resourceLock;
        private PooledAllocator<OfflineView> _views;
        private PooledMultiTypeAllocator _models;

        private readonly object _poolLock = new object();

        private RenderingResourceManager()
        {
            // The limit is half the logical processors, at least one, and at most two in a 32-bit
            // process. So 8 cores give 4, 1 core gives 1, and a 32-bit process with 16 cores gives
            // 2.
            var maxResource = Math.Max(Environment.ProcessorCount / 2, 1);
            if (!Environment.Is64BitProcess)
            {
                maxResource = Math.Min(maxResource, 2);
            }
            _resourceLock = new Semaphore(maxResource, maxResource);
            _views = new PooledAllocator<OfflineView>();
            _models = new PooledMultiTypeAllocator();

            RenderManager.ManagerStateChanged += RenderManager_ManagerStateChanged;
            ModelManager.ManagerStateChanged += ModelManager_ManagerStateChanged;
        }

        public static RenderingResourceManager Current
        {
            get
            {
                // Uses double-checked locking: the lock is taken only while no instance exists
                // yet.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new RenderingResourceManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public RenderingResource<T> AcquireResource<T>()
            where T : ModelBase, new()
        {
            // Blocks outside the pool lock until a slot is free. The slot stays taken until
            // ReleaseResource runs, even when an empty resource is returned.
            _resourceLock.WaitOne();
            lock (_poolLock)
            {
                if (_models == null || _views == null)
                {
                    // The pools exist only until a manager reports it is unavailable or this
                    // object is disposed.
                    return RenderingResource<T>.Empty;
                }
                return new RenderingResource<T>
                {
                    View = _views.Allocate(),
                    Model = _models.Allocate<T>()
                };
            }
        }

        public void ReleaseResource<T>(RenderingResource<T> resource)
            where T : ModelBase, new()
        {
            lock (_poolLock)
            {
                if (resource.View != null)
                {
                    if (_views != null)
                    {
                        _views.Free(resource.View);
                    }
                    else
                    {
                        resource.View.Dispose();
                    }
                }
                if (resource.Model != null)
                {
                    // The model is reset before it is pooled or disposed.
                    resource.Model.Reset();
                    if (_models != null)
                    {
                        _models.Free(resource.Model);
                    }
                    else
                    {
                        resource.Model.Dispose();
                    }
                }
            }
            // The slot is released after the pool lock is left, so a waiting AcquireResource can
            // proceed once this returns.
            _resourceLock.Release();
        }

        private void ModelManager_ManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale && _models != null)
            {
                lock (_poolLock)
                {
                    _models.Dispose();
                    _models = null;
                }
            }
        }

        private void RenderManager_ManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale && _views != null)
            {
                lock (_poolLock)
                {
                    _views.Dispose();
                    _views = null;
                }
            }
        }

        /// <summary>
        /// Only the managed path does work; the finalizer's call with false does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_poolLock)
                {
                    if (_views != null)
                    {
                        _views.Dispose();
                    }
                    if (_models != null)
                    {
                        _models.Dispose();
                    }
                    if (_resourceLock != null)
                    {
                        _resourceLock.Dispose();
                    }
                    _views = null;
                    _models = null;
                    _resourceLock = null;
                }
            }
        }

        ~RenderingResourceManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
