using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core
{
    /// <summary>
    /// Simple wrapper to release COM objects when the wrapper class is disposed.
    /// </summary>
    public abstract class ComObject : IDisposable
    {
        bool m_isDisposed;

        /// <summary>
        /// The COM interface wrapped by this object.
        /// </summary>
        IntPtr m_unknown = IntPtr.Zero;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected ComObject ()
        { }

        /// <summary>
        /// Finalize.
        /// </summary>
        ~ComObject ()
        {
            Dispose(false);
        }

        /// <summary>
        /// The state of the COM object.
        /// </summary>
        protected internal bool Disposed
        {
            get { return m_isDisposed; }
        }

        /// <summary>
        /// Gets the COM interface pointer.
        /// </summary>
        protected internal IntPtr ComInterfacePointer
        {
            get { return m_unknown; }
        }

        /// <summary>
        /// Initialized the values of this instance.
        /// </summary>
        /// <param name="ptr">The COM interface pointer.</param>
        void InternalInitialize(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                throw new ArgumentNullException("ptr");

            // The pointer is stored before Initialize runs, so overrides can already read
            // ComInterfacePointer.
            this.m_unknown = ptr;
            try
            {
                this.Initialize();
            }
            catch (Exception)
            {
                // The calling factory releases the pointer, so the wrapper must not keep it.
                this.m_unknown = IntPtr.Zero;
                throw;
            }
        }

        /// <summary>
        /// Creates a wrapper from an COM RCW instance.
        /// </summary>
        /// <typeparam name="T">The wrapper type.</typeparam>
        /// <param name="rcwInstance">The RCW instance created by the runtime callable wrapper.</param>
        /// <returns>The wrapper instance.</returns>
        public static T FromRCW<T>(object rcwInstance) where T : ComObject, new()
        {
            // GetIUnknownForObject returns the pointer with a reference already added, so the
            // wrapper takes ownership of that reference and no extra AddRef is needed.
            IntPtr ptr = Marshal.GetIUnknownForObject(rcwInstance);
            try
            {
                T comObject = new T();
                comObject.InternalInitialize(ptr);
                return comObject;
            }
            catch (Exception)
            {
                // Without this release, the reference taken above would leak if construction or
                // Initialize throws. The exception is then rethrown unchanged.
                if (IntPtr.Zero != ptr)
                    Marshal.Release(ptr);
                throw;
            }
        }

        /// <summary>
        /// Creates a wrapper from a COM interface pointer.
        /// </summary>
        /// <typeparam name="T">The wrapper type.</typeparam>
        /// <param name="ptr">The COM interface pointer.</param>
        /// <returns>The wrapper instance.</returns>
        public static T FromPointer<T>(IntPtr ptr) where T : ComObject, new()
        {
            // The caller keeps its own reference to ptr. The wrapper takes a separate one, which
            // Dispose or the failure path below gives back.
            Marshal.AddRef(ptr);
            try
            {
                T comObject = new T();
                comObject.InternalInitialize(ptr);
                return comObject;
            }
            catch (Exception)
            {
                Marshal.Release(ptr);
                throw;
            }
        }

        /// <summary>
        /// Creates a wrapper from a COM interface pointer.
        /// </summary>
        /// <typeparam name="T">The wrapper type.</typeparam>
        /// <param name="ptr">The COM interface pointer.</param>
        /// <param name="iid">The interface ID.</param>
        /// <returns>The wrapper instance.</returns>
        public static T FromPointer<T>(IntPtr ptr, Guid iid) where T : ComObject, new()
        {
            IntPtr comObjPtr;
            // On success QueryInterface adds a reference to the returned pointer, and the wrapper
            // owns that reference. ptr itself gains no reference, so the caller still owns its
            // own.
            int hr = Marshal.QueryInterface(ptr, ref iid, out comObjPtr);
            // A nonzero HRESULT throws before any wrapper exists, so there is nothing to release.
            if (hr != 0)
                throw new COMException();

            try
            {
                T comObject = new T();
                comObject.InternalInitialize(comObjPtr);
                return comObject;
            }
            catch (Exception)
            {
                Marshal.Release(comObjPtr);
                throw;
            }
        }

        /// <summary>
        /// Creates a wrapper from a COM interface pointer.
        /// </summary>
        /// <typeparam name="T">The wrapper type.</typeparam>
        /// <param name="ptr">The COM interface pointer.</param>
        /// <param name="interfaceType">The COM interface type that the wrapper will expose.</param>
        /// <returns>The wrapper instance.</returns>
        public static T FromPointer<T>(IntPtr ptr, Type interfaceType) where T : ComObject, new()
        {
            // The interface type must carry a GuidAttribute. Its Value is parsed into the IID, so
            // a malformed string throws from the Guid constructor.
            GuidAttribute guidAttribute = interfaceType.GetCustomAttribute<GuidAttribute>();
            if (guidAttribute == null)
                throw new ArgumentException("Not COM interface type", "interfaceType");

            return FromPointer<T>(ptr, new Guid(guidAttribute.Value));
        }

        /// <summary>
        /// Gets the object of the specified COM interface type which this object is wrapped.
        /// </summary>
        /// <typeparam name="T">The COM interface type.</typeparam>
        /// <returns>The wrapped object or <c>null</c> (<c>Nothing</c> in Visual Basic) if the pointer is <c>null</c>.</returns>
        public T GetComInterface<T>() where T : class
        {
            // The as cast yields null when the object does not implement T, rather than throwing.
            return Marshal.GetObjectForIUnknown(ComInterfacePointer) as T;
        }

        /// <summary>
        /// Releases the interface pointer and cleanups the object.
        /// </summary>
        public void Dispose ()
        {
            Dispose(true);
            // The pointer has just been released, so the finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the values of the object.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed and unmanaged resources; <c>false</c> to releases only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes the release run at most once per wrapper, even if Dispose is called
            // repeatedly.
            if (!m_isDisposed)
            {
                if (m_unknown != IntPtr.Zero)
                {
                    Marshal.Release(m_unknown);
                    // Cleared so that later reads of ComInterfacePointer return zero instead of a
                    // released pointer.
                    m_unknown = IntPtr.Zero;
                    // Pairs with the AddObject call in Initialize. It is reached only when a
                    // pointer was set.
                    ComDiagnostics.RemoveObject(this);
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        protected virtual void Initialize()
        {
            // Overrides should call the base so that the registration removed in Dispose was
            // actually made.
            ComDiagnostics.AddObject(this);
        }
    }
}
