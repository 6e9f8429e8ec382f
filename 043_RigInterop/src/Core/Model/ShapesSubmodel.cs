using System;
using Rig.Interop.Com;

namespace Rig.Interop.Core.Model
{
    /// <summary>
    /// Contains resources used to form the foot surface.
    /// </summary>
    public sealed class ShapesSubmodel : Core.ComObject
    {
        #region construction
        public ShapesSubmodel()
        {
            // The delegate is held in a field so it stays alive while native code holds it; a
            // temporary would be collected and the callback would fail.
            m_comShapeListChanged = new FootDesignModelDelegate(OnShapesListChanged);

            m_shapes = CreateShapeList();
        }
        #endregion

        #region public properties
        /// <summary>
        /// Determines whether the <see cref="FootModel"/> has input data assigned to it or not.
        /// </summary>
        public bool HasData
        {
            get { return GetComInterface<IFootModel>().hasData(); }
        }

        /// <summary>
        /// Gets a read-only collection with all shapes added to the foot surface.
        /// </summary>
        public ShapesReadonlyCollection Shapes
        {
            get
            {
                // The lazy wrapper builds the list on first access; the value may be null after
                // disposal.
                return m_shapes?.Value; // without lock, since it is secured by the m_shapes for concurrent access;
            }
        }
        #endregion

        #region events
        public event EventHandler<EventArgs> ShapesChanged;
        #endregion

        #region methods
        /// <summary>
        /// Adds a shape to the foot model
        /// </summary>
        public void Add(ShapeInstance shape, ShapeDropOptions options)
        {
            if(null == shape) throw new ArgumentNullException(nameof(shape));
            // The shape is handed over by its native pointer; if the design-model interface is
            // absent the call is silently skipped.
            GetComInterface<IFootDesignModel>()?.addFootShape(shape.IFootShapePtr, options);
        }

        /// <summary>
        /// Gets a shape with the specified UID from the foot model
        /// </summary>
        public ShapeInstance Find(Guid objectID)
        {
            try
            {
                // Lookup failures are mapped to null rather than thrown, so callers must check the
                // result.
                return new ShapeInstance(GetComInterface<IFootDesignModel>().findShape(ref objectID));
            }
            catch (ArgumentException) // thrown by the ShapeInstance ctor if uid is NULL
            {
                return null;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null; // if the shape with the specified id cannot be found, the foot-model throws FND_E_FAILED;
            }
        }

        /// <summary>
        /// Remove an existing shape from the foot model
        /// </summary>
        public void Remove(ShapeInstance shape)
        {
            if (null == shape) throw new ArgumentNullException(nameof(shape));
            var id = shape.Uid;
            GetComInterface<IFootDesignModel>().removeShape(ref id);
        }

        /// <summary>
        /// Removes all shapes from the model
        /// </summary>
        public void Clear()
        {
            GetComInterface<IFootDesignModel>().removeAllShapes();
        }
        #endregion

        #region private
        private readonly object m_syncRoot = new object();
        private readonly FootDesignModelDelegate m_comShapeListChanged;

        private Core.LazyDisposable<ShapesReadonlyCollection> m_shapes;

        private Core.LazyDisposable<ShapesReadonlyCollection> CreateShapeList()
        {
            return new Core.LazyDisposable<ShapesReadonlyCollection>(() => ComObject.FromRCW<ShapesReadonlyCollection>(GetComInterface<IFootDesignModel>().enumShapes()));
        }

        /// <summary>
        /// The native side calls this whenever the list changes; the cached collection is dropped
        /// and rebuilt lazily so the next read sees the new shapes.
        /// </summary>
        private void OnShapesListChanged(IFootDesignModel model)
        {
            lock (m_syncRoot)
            {
                if (!Disposed)
                {
                    m_shapes.Dispose();
                    m_shapes = CreateShapeList();
                }
            }
            // The event is raised outside the lock so handlers can read Shapes without contention.
            ShapesChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region overrides
        /// <summary>
        /// Change notifications are attached before base initialization completes.
        /// </summary>
        protected override void Initialize()
        {
            var eventSource = GetComInterface<IFootDesignModelEvents>();
            eventSource?.attachShapeListChanged(m_comShapeListChanged);
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Shares the lock with the change callback so a notification cannot rebuild the list
            // while it is being disposed.
            lock (m_syncRoot)
            {
                if (!Disposed)
                {
                    var eventSource = GetComInterface<IFootDesignModelEvents>();
                    // Detaching before disposing the list stops late callbacks from reaching this
                    // object.
                    eventSource?.detachShapeListChanged(m_comShapeListChanged);

                    m_shapes.Dispose();
                    m_shapes = null;
                }
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
