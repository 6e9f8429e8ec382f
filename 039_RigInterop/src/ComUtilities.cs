/*
 * Bridges managed WPF code and a native COM plugin host by adapting .NET objects to COM-facing
 * shapes. StringListAdaptor and StreamAdaptor expose a managed string sequence and a Stream
 * through Com.IStringIterator and IStream. SingletonClassFactory hands out one shared object per
 * contract name. The structs in Com hold float and uint layouts that convert to and from WPF 3D
 * types, colors, rays and System.Version. PropertyManagerExtensions reads and writes named
 * properties through short-lived accessors that are unbound after each call, and
 * QuaternionProperty and Vector3Property raise change notifications for each component of their
 * value.
 */
using Renletec.Common.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{ 
    #region Environment

    public static class CommonTypenameConstants
    {
        /// <summary>
        /// Common type name that provides an instance of a UAC file manager service
        /// </summary>
        public const string COMMON_TYPENAME_UACFILE_SERVICE = @"rig://classname/uac_fileman_service";
        /// <summary>
        /// Common type name that provides an instance of a generic interactivity service
        /// </summary>
        public const string COMMON_TYPENAME_INTERACTIVITY_SERVICE = @"rig://classname/interactivity_service";
        /// <summary>
        /// Common type name that provides an instance of a generic application service
        /// </summary>
        public const string COMMON_TYPENAME_APPLICATION_SERVICE = @"rig://classname/application_service";
		/// <summary>
		/// Common type name that provides a CML factory instance
		/// </summary>
		public const string COMMON_TYPENAME_CML_FACTORY = @"rig://classname/cml";
	}

    /// <summary>
    /// Property keys for well-known folders, all written as slash-separated paths under
    /// common/folder/.
    /// </summary>
    public static class CommonPropertyConstants
    {
        public const string COMMON_PROPERTY_SCHEMA_FOLDER = @"common/folder/schema";
        public const string COMMON_PROPERTY_TEMP_FOLDER = @"common/folder/temp";
        public const string COMMON_PROPERTY_APPDATA_FOLDER = @"common/folder/app_data";
        public const string COMMON_PROPERTY_COMMONDATA_FOLDER = @"common/folder/common_data";
    }

    #endregion

    #region Managed ClassFactory

    /// <summary>
    /// Walks an IEnumerable&lt;string&gt; through Com.IStringIterator. The current string is copied
    /// into unmanaged UTF-16 memory owned by this adaptor, and get() hands out that copy. A caller
    /// calls reset(), then repeats isDone(), get() and next().
    /// </summary>
    public sealed class StringListAdaptor : Com.IStringIterator, IDisposable
    {
        private IEnumerable<string> m_source;
        private IEnumerator<string> m_iterator;
        /// <summary>
        /// True once the enumerator has moved past the last element, and straight after reset()
        /// when the source is empty.
        /// </summary>
        private bool m_isDone;

        /// <summary>
        /// Unmanaged copy of the current string, or IntPtr.Zero when iteration is done or nothing
        /// has been allocated yet.
        /// </summary>
        private IntPtr m_valuePtr = IntPtr.Zero;

        public StringListAdaptor(IEnumerable<string> source)
        {
            m_source = source;
            // reset() replaces this enumerator with a fresh one from the source, so sequences
            // whose enumerators do not support IEnumerator.Reset work as well.
            m_iterator = m_source.GetEnumerator();

            // Positions the adaptor on the first element. For a source of {"a","b"}, isDone() is
            // then false and get() points at "a".
            reset();
        }

        /// <summary>
        /// Releases the unmanaged string if Dispose was never called.
        /// </summary>
        ~StringListAdaptor()
        {
            FreeStringPtr();
        }

        #region ~ IStringIterator ~

        /// <summary>
        /// Advances and replaces the unmanaged copy. For {"a"}, after construction get() points at
        /// "a"; one next() makes MoveNext false, sets isDone and frees the buffer, so get() returns
        /// IntPtr.Zero.
        /// </summary>
        public void next()
        {
            m_isDone = !m_iterator.MoveNext();
            StringPtrFromCurrent();
        }

        public void reset()
        {
            // The old enumerator is disposed before a new one is taken from the source, so
            // repeated resets do not leave enumerators open.
            m_iterator.Dispose();
            m_iterator = m_source.GetEnumerator();
            m_isDone = !m_iterator.MoveNext();
            StringPtrFromCurrent();
        }

        public uint getSize()
        {
            // Counts the whole source with LINQ, separately from the live enumerator. The result
            // does not depend on the current position.
            return (uint)m_source.Count();
        }

        /// <summary>
        /// Marshalled as a one-byte boolean for the native caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool isDone()
        {
            return m_isDone;
        }

        /// <summary>
        /// The pointer stays owned by the adaptor. The caller must not free it, and it becomes
        /// invalid on the next next(), reset() or Dispose(), because StringPtrFromCurrent and
        /// FreeStringPtr release it.
        /// </summary>
        public IntPtr get()
        {
            return m_valuePtr;
        }

        #endregion

        #region ~ IDisposable ~

        public void Dispose()
        {
            FreeStringPtr();
            // The finalizer is suppressed because the only unmanaged resource has just been
            // released.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Zeroing the field after freeing makes a second call a no-op, so the buffer is never
        /// freed twice.
        /// </summary>
        private void FreeStringPtr()
        {
            if (IntPtr.Zero != m_valuePtr)
            {
                Marshal.FreeHGlobal(m_valuePtr);
                m_valuePtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The previous copy is freed first, so the adaptor holds at most one allocation at a time.
        /// When iteration is done, the field stays IntPtr.Zero.
        /// </summary>
        private void StringPtrFromCurrent()
        {
            FreeStringPtr();
            if (!m_isDone)
            {
                m_valuePtr = Marshal.StringToHGlobalUni(m_iterator.Current);
            }
        }
    }

    /// <summary>
    /// Presents a managed Stream as a COM IStream. Reads, writes, seeks and size changes go
    /// straight to the wrapped stream, so its position is shared with managed code. Commit and the
    /// region locks do nothing, and CopyTo and Revert throw NotSupportedException.
    /// </summary>
    public sealed class StreamAdaptor : IStream
    {
        /// <summary>
        /// These values match the COM STGTY_STREAM and STREAM_SEEK_SET/CUR/END constants, which
        /// arrive as plain ints.
        /// </summary>
        private const int kStgTypeStream = 2;
        private const int kStreamSeekSet = 0;
        private const int kStreamSeekCur = 1;
        private const int kStreamSeekEnd = 2;

        private Stream m_managedStream;

        public StreamAdaptor(Stream stream)
        {
            m_managedStream = stream;
        }

        #region ~ IStream ~

        public void Clone(out IStream ppstm)
        {
            // The clone wraps the same Stream object, so seeking through either adaptor moves the
            // other's position as well.
            ppstm = new StreamAdaptor(m_managedStream);
        }

        public void Commit(int grfCommitFlags)
        {
            // nothing to do
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            // nothing to do
        }

        /// <summary>
        /// A single Stream.Read call, which may return fewer than cb bytes. The actual count is
        /// reported only when the caller supplied pcbRead.
        /// </summary>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            var bytesRead = m_managedStream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, bytesRead);
            }
        }

        public void Revert()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the COM origin onto SeekOrigin and then reports the resulting absolute position as
        /// a 64-bit value when requested.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            var seekOrigin = ToSeekOrigin(dwOrigin);
            m_managedStream.Seek(dlibMove, seekOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, m_managedStream.Position);
            }
        }

        public void SetSize(long libNewSize)
        {
            m_managedStream.SetLength(libNewSize);
        }

        /// <summary>
        /// Only type and size carry information. The name is always empty, whatever grfStatFlag
        /// asks for.
        /// </summary>
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            pstatstg.pwcsName = string.Empty;
            pstatstg.type = kStgTypeStream;
            pstatstg.cbSize = m_managedStream.Length;
            pstatstg.grfMode = 0;
            pstatstg.grfLocksSupported = 0;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            // nothing to do
        }

        /// <summary>
        /// Reports cb as the number of bytes written, because Stream.Write either writes the whole
        /// count or throws.
        /// </summary>
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            m_managedStream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        #endregion

        /// <summary>
        /// Accessor for the underlying stream
        /// </summary>
        public Stream Stream { get { return m_managedStream; } }

        /// <summary>
        /// Detach the underlying stream
        /// </summary>        
        public void Detach()
        {
            // Drops the reference without closing or disposing the stream, so the caller keeps
            // ownership of it.
            m_managedStream = null;
        }


        /// <summary>
        /// Any origin other than the three COM values throws ArgumentException.
        /// </summary>
        private static SeekOrigin ToSeekOrigin(int origin)
        {
            switch (origin)
            {
                case kStreamSeekSet:
                    return SeekOrigin.Begin;
                case kStreamSeekCur:
                    return SeekOrigin.Current;
                case kStreamSeekEnd:
                    return SeekOrigin.End;
                default:
                    throw new ArgumentException("origin");
            }
        }
    }

    /// <summary>
    /// Returns the same object from every CreateInstance call for its contract name. The object is
    /// either supplied up front or built on first request.
    /// </summary>
    public sealed class SingletonClassFactory : ClassFactory
    {
        private Type m_type;
        private Lazy<Object> m_instance;

        public SingletonClassFactory(Type type, string contractName)
            : base(contractName)
        {
            m_type = type;
            // Built on first use with the type's parameterless constructor. The thread-safe Lazy
            // ensures concurrent first calls still create only one instance.
            m_instance = new Lazy<Object>(() => { return Activator.CreateInstance(m_type); }, true);
        }

        /// <summary>
        /// The contract name defaults to the type's full name.
        /// </summary>
        public SingletonClassFactory(Type type)
            : this(type, type.FullName)
        {
        }

        public SingletonClassFactory(Object instance, string contractName)
            : base(contractName)
        {
            m_type = instance.GetType();
            // Wraps an existing object; the Lazy only returns it.
            m_instance = new Lazy<Object>(() => { return instance; }, true);
        }

        public SingletonClassFactory(Object instance)
            : this(instance, instance.GetType().FullName)
        {
        }

        #region ~ Functions ~

        protected override Object CreateInstance()
        {
            return m_instance.Value;
        }

        #endregion
    }
    #endregion

    #region Managed Version ~ <-> ~ Com Version ~

    namespace Com
    {
        /// <summary>
        /// Axis-aligned box stored as its minimum and maximum corners in single precision.
        /// </summary>
        public struct aabox
        {
            [MarshalAs(UnmanagedType.Struct)]
            public vec3 minimum;

            [MarshalAs(UnmanagedType.Struct)]
            public vec3 maximum;

            /// <summary>
            /// Rect3D stores a location and a size, so the maximum is location plus size. A box at
            /// (1,2,3) with size (4,5,6) becomes minimum (1,2,3) and maximum (5,7,9).
            /// </summary>
            public aabox(Rect3D rect)
            {
                minimum = new vec3(rect.Location);
                maximum = new vec3();
                maximum.x = (float)(rect.X + rect.SizeX);
                maximum.y = (float)(rect.Y + rect.SizeY);
                maximum.z = (float)(rect.Z + rect.SizeZ);
            }

            [TypeConverter(typeof(Rect3D))]
            public Rect3D ToRect3D()
            {
                // Converts back by taking the size as maximum minus minimum. For the example
                // above, that gives (4,5,6) again.
                return new Rect3D(minimum.ToPoint3D(), new Size3D(maximum.x - minimum.x, maximum.y - minimum.y, maximum.z - minimum.z));
            }
        }

        /// <summary>
        /// Two floats; converting from Point narrows each double to float.
        /// </summary>
        public struct vec2
        {
            [MarshalAs(UnmanagedType.R4)]
            public float x;

            [MarshalAs(UnmanagedType.R4)]
            public float y;

            public vec2(Point pt)
            {
                x = (float)pt.X;
                y = (float)pt.Y;
            }

            [TypeConverter(typeof(Point))]
            public Point ToPoint()
            {
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Three floats followed by a fourth padding float, so each value takes 16 bytes.
        /// </summary>
        public struct vec3
        {
            [MarshalAs(UnmanagedType.R4)]
            public float x;

            [MarshalAs(UnmanagedType.R4)]
            public float y;

            [MarshalAs(UnmanagedType.R4)]
            public float z;

            /// <summary>
            /// Padding only. Each constructor zeroes it, and no conversion reads it.
            /// </summary>
            [MarshalAs(UnmanagedType.R4)]
            private float _pad;

            public vec3(Vector3D vec)
            {
                x = (float)vec.X;
                y = (float)vec.Y;
                z = (float)vec.Z;
                _pad = 0.0f;
            }

            public vec3(Point3D pt)
            {
                x = (float)pt.X;
                y = (float)pt.Y;
                z = (float)pt.Z;
                _pad = 0.0f;
            }

            /// <summary>
            /// Takes the linear scRGB channels, not the 0–255 bytes. Alpha is dropped because there
            /// are only three components.
            /// </summary>
            public vec3(System.Windows.Media.Color c)
            {
                x = (float)c.ScR;
                y = (float)c.ScG;
                z = (float)c.ScB;
                _pad = 0.0f;
            }

            [TypeConverter(typeof(Vector3D))]
            public Vector3D ToVector3D()
            {
                return new Vector3D(x, y, z);
            }

            [TypeConverter(typeof(Point3D))]
            public Point3D ToPoint3D()
            {
                return new Point3D(x, y, z);
            }

            /// <summary>
            /// Alpha is fixed at 1, so any color that passes through vec3 comes back fully opaque.
            /// </summary>
            [TypeConverter(typeof(System.Windows.Media.Color))]
            public System.Windows.Media.Color ToColor()
            {
                System.Windows.Media.Color color;
                color = new System.Windows.Media.Color();
                color.ScR = x;
                color.ScG = y;
                color.ScB = z;
                color.ScA = 1.0f;
                return color;
            }
        }

        /// <summary>
        /// Four floats in x, y, z, w order, matching the argument order of the Quaternion and
        /// Point4D constructors.
        /// </summary>
        public struct vec4
        {
            [MarshalAs(UnmanagedType.R4)]
            public float x;

            [MarshalAs(UnmanagedType.R4)]
            public float y;

            [MarshalAs(UnmanagedType.R4)]
            public float z;

            [MarshalAs(UnmanagedType.R4)]
            public float w;

            public vec4(Quaternion q)
            {
                x = (float)q.X;
                y = (float)q.Y;
                z = (float)q.Z;
                w = (float)q.W;
            }

            public vec4(Point4D v)
            {
                x = (float)v.X;
                y = (float)v.Y;
                z = (float)v.Z;
                w = (float)v.W;
            }

            [TypeConverter(typeof(Quaternion))]
            public Quaternion ToQuaternion()
            {
                return new Quaternion(x, y, z, w);
            }

            [TypeConverter(typeof(Point4D))]
            public Point4D ToPoint4D()
            {
                return new Point4D(x, y, z, w);
            }
        }

        /// <summary>
        /// Stores w first, unlike vec4. ToQuaternion reorders the fields into the (x, y, z, w)
        /// order that the WPF constructor expects.
        /// </summary>
        public struct quaternion
        {
            [MarshalAs(UnmanagedType.R4)]
            public float w;

            [MarshalAs(UnmanagedType.R4)]
            public float x;

            [MarshalAs(UnmanagedType.R4)]
            public float y;

            [MarshalAs(UnmanagedType.R4)]
            public float z;

            public quaternion(Quaternion q)
            {
                w = (float)q.W;
                x = (float)q.X;
                y = (float)q.Y;
                z = (float)q.Z;
            }

            [TypeConverter(typeof(Quaternion))]
            public Quaternion ToQuaternion()
            {
                return new Quaternion(x, y, z, w);
            }
        }

        public struct NativeVersion
        {
            public NativeVersion(System.Version version)
            {
                // Unset Build or Revision in System.Version are -1 and become 4294967295 as uint;
                // converting back then casts to -1, and ToVersion leaves those components unset.
                major = (uint)version.Major;
                minor = (uint)version.Minor;
                build = (uint)version.Build;
                revision = (uint)version.Revision;
            }

            [TypeConverter(typeof(System.Version))]
            public System.Version ToVersion()
            {
                // For Version(2,5,7), revision holds 4294967295, which casts to -1, so the
                // three-part branch returns 2.5.7.
                if ((int)build < 0)
                {
                    return new System.Version((int)major, (int)minor);
                }
                if ((int)revision < 0)
                {
                    return new System.Version((int)major, (int)minor, (int)build);
                }
                return new System.Version((int)major, (int)minor, (int)build, (int)revision);
            }

            /// <summary>
            /// The fields keep the struct's sequential layout in the order major, minor, build,
            /// revision, even though they are declared after the methods.
            /// </summary>
            public uint major;
            public uint minor;
            public uint build;
            public uint revision;
        };

        /// <summary>
        /// RGBA as floats normalized to 0..1, taken from the sRGB byte channels rather than the
        /// scRGB values that vec3 uses.
        /// </summary>
        public struct color
        {
            [MarshalAs(UnmanagedType.R4)]
            public float r;

            [MarshalAs(UnmanagedType.R4)]
            public float g;

            [MarshalAs(UnmanagedType.R4)]
            public float b;

            [MarshalAs(UnmanagedType.R4)]
            public float a;

            public color(System.Windows.Media.Color c)
            {
                r = c.R / 255.0f;
                g = c.G / 255.0f;
                b = c.B / 255.0f;
                a = c.A / 255.0f;
            }

            [TypeConverter(typeof(System.Windows.Media.Color))]
            public System.Windows.Media.Color ToColor()
            {
                // Each channel is scaled by 255 and cast to byte, which truncates rather than
                // rounds. For example, 1.0 gives 255 and 0 gives 0.
                return new System.Windows.Media.Color() 
                { R = (byte)(r * 255), G = (byte)(g * 255), B = (byte)(b * 255), A = (byte)(a * 255) };
            }
        }

        /// <summary>
        /// Pick ray stored as two vec3 values, so each part carries the vec3 padding.
        /// </summary>
        public struct ray
        {
            public ray(vec3 _origin, vec3 _direction)
            {
                origin = _origin;
                direction = _direction;
            }

            public ray(PickRay r)
            {
                origin = new vec3(r.Origin);
                direction = new vec3(r.Direction);
            }

            [TypeConverter(typeof(PickRay))]
            public PickRay ToPickRay()
            {
                return new PickRay(origin.ToPoint3D(), direction.ToVector3D());
            }

            public vec3 origin; // start of the pick ray
            public vec3 direction; // direction vector of the pick ray
        }
    }

    #endregion

    #region Property Support

    /// <summary>
    /// Untyped handle to a property accessor, so code can unbind it without knowing its value type.
    /// </summary>
    internal interface IComAccessorWrapper
    {
        IntPtr Tag { get; }
        bool IsValid { get; }
        void Unbind();
    }

    /// <summary>
    /// Adds typed read and write access to the accessor's value.
    /// </summary>
    internal interface IComAccessorWrapper<T> : IComAccessorWrapper
    {
        T Value { get; set; }
    }

    /// <summary>
    /// Indexed access to the elements of a collection property.
    /// </summary>
    internal interface IComCollectionAccessorWrapper<T> : IComCollectionAcessorWrapper, IComAccessorWrapper
    {
        T this[int index] { get; set; }
    }

    /// <summary>
    /// Element count for a collection accessor; the count can be set as well as read.
    /// </summary>
    internal interface IComCollectionAcessorWrapper : IComAccessorWrapper
    {
        int Count { get; set; }
    }

    public static class PropertyManagerExtensions
    {
        /// <summary>
        /// Looks up the property by name and refuses read-only properties when writing. It then
        /// builds an accessor of the COM type that Property&lt;T&gt;.TypeInfo names and lets
        /// TypeInfo adapt it. Any exception along the way, such as a missing property, is swallowed
        /// and yields null.
        /// </summary>
        private static IComAccessorWrapper GetAccessor<T>(Com.IPropertyManager manager, string propertyName, bool forWriting)
        {
            IComAccessorWrapper accessor = null;

            try
            {
                Com.IProperty property = manager.findProperty(propertyName);
                // When reading, any property qualifies; when writing, only a property that is not
                // read-only does.
                if(!forWriting || (forWriting && !property.isReadOnly()))
                {
                    accessor = Property<T>.TypeInfo.AdaptAccessor(ComAccessorWrapperFactory.CreateAccessor(property, Property<T>.TypeInfo.GetComAccessorType()));
                }
            } catch(Exception)
            {
            }

            return accessor;
        }

        /// <summary>
        /// Forwards to the COM overload through the manager's ComPointer.
        /// </summary>
        public static T Value<T>(this PropertyManager manager, string propertyName)
        {
            if(manager == null || string.IsNullOrEmpty(propertyName))
            {
                return default(T);
            }

            return Value<T>(manager.ComPointer, propertyName);
        }

        /// <summary>
        /// Returns default(T) when the manager is null, the name is empty, no accessor could be
        /// made, or the accessor is not typed for T.
        /// </summary>
        public static T Value<T>(this Com.IPropertyManager manager, string propertyName)
        {
            if (manager == null || string.IsNullOrEmpty(propertyName))
            {
                return default(T);
            }

            IComAccessorWrapper basePropAccessor = GetAccessor<T>(manager, propertyName, false);
            if (basePropAccessor == null)
            {
                return default(T);
            }

            // An accessor with a different value type is unbound before giving up, so it is not
            // left bound.
            IComAccessorWrapper<T> propAccessor = basePropAccessor as IComAccessorWrapper<T>;
            if (propAccessor == null)
            {
                basePropAccessor.Unbind();
                return default(T);
            }

            T value = propAccessor.Value;
            // The accessor is unbound right after the read; none is kept between calls.
            propAccessor.Unbind();

            return value;
        }

        public static bool Value<T>(this PropertyManager manager, string propertyName, T value)
        {
            if (manager == null || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            return Value<T>(manager.ComPointer, propertyName, value);
        }

        /// <summary>
        /// Returns false for a null manager, an empty name, or a property that is missing or
        /// read-only.
        /// </summary>
        public static bool Value<T>(this Com.IPropertyManager manager, string propertyName, T value)
        {
            if (manager == null || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            IComAccessorWrapper basePropAccessor = GetAccessor<T>(manager, propertyName, true);
            if (basePropAccessor == null)
            {
                return false;
            }

            IComAccessorWrapper<T> propAccessor = basePropAccessor as IComAccessorWrapper<T>;
            if (propAccessor != null)
            {
                propAccessor.Value = value;
            }

            // Unbinding happens whether or not the value was assigned.
            basePropAccessor.Unbind();
            return true;
        }

        /// <summary>
        /// A null Property&lt;T&gt; returns false. Otherwise only its current Value is written,
        /// through the overload above, which checks the manager and name.
        /// </summary>
        public static bool Value<T>(this PropertyManager manager, string propertyName, Property<T> value)
        {
            if (value == null)
            {
                return false;
            }

            return Value<T>(manager, propertyName, value.Value);
        }
    }

    /// <summary>
    /// Quaternion-valued property whose W, X, Y and Z can be bound and edited one at a time. Each
    /// path that changes the value raises notifications for the components it affects.
    /// </summary>
    public class QuaternionProperty : Property<Quaternion>
    {
        /// <summary>
        /// Static event args are shared by every instance, so raising a component change does not
        /// build new args each time.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs kXPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<QuaternionProperty>(m => m.X);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kYPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<QuaternionProperty>(m => m.Y);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kZPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<QuaternionProperty>(m => m.Z);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kWPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<QuaternionProperty>(m => m.W);

        public QuaternionProperty(string propertyName)
            : base(propertyName)
        {
        }

        public override Quaternion Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Replacing the whole value can change any component, so all four notifications
                // follow.
                base.Value = value;
                RaisePropertyChanged(kXPropertyArgs);
                RaisePropertyChanged(kYPropertyArgs);
                RaisePropertyChanged(kZPropertyArgs);
                RaisePropertyChanged(kWPropertyArgs);
            }
        }

        public double W
        {
            get 
            {
                return Value.W;
            }
            set 
            {
                // Goes through InternalSetValue instead of the Value setter above, and raises only
                // the W notification itself.
                this.InternalSetValue(new System.Windows.Media.Media3D.Quaternion(X, Y, Z, value));
                RaisePropertyChanged(kWPropertyArgs); 
            }
        }

        public double X
        {
            get
            {
                return Value.X;
            }
            set
            {
                // Rebuilds the quaternion with one component replaced. With a value of (1,2,3,4),
                // setting X to 5 gives (5,2,3,4).
                this.InternalSetValue(new System.Windows.Media.Media3D.Quaternion(value, Y, Z, W));
                RaisePropertyChanged(kXPropertyArgs);
            }
        }

        public double Y
        {
            get
            {
                return Value.Y;
            }
            set
            {
                this.InternalSetValue(new System.Windows.Media.Media3D.Quaternion(X, value, Z, W));
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        public double Z
        {
            get
            {
                return Value.Z;
            }
            set
            {
                this.InternalSetValue(new System.Windows.Media.Media3D.Quaternion(X, Y, value, W));
                RaisePropertyChanged(kZPropertyArgs);
            }
        }

        /// <summary>
        /// Component notifications are raised only after the base bind succeeds, so bindings reread
        /// the bound value. A failed bind returns false and raises nothing.
        /// </summary>
        internal override bool Bind(Com.IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            if (!base.Bind(property, accessor, manager))
            {
                return false;
            }
            RaisePropertyChanged(kWPropertyArgs);
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
            return true;
        }

        /// <summary>
        /// The base handling runs first, then every component is announced, because the new value
        /// may differ in any of them.
        /// </summary>
        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            RaisePropertyChanged(kWPropertyArgs);
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
        }
    }

    /// <summary>
    /// Vector3D-valued property that exposes X, Y and Z separately, following the same notification
    /// pattern as QuaternionProperty.
    /// </summary>
    public class Vector3Property : Property<Vector3D>
    {
        private static readonly System.ComponentModel.PropertyChangedEventArgs kXPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<Vector3Property>(m => m.X);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kYPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<Vector3Property>(m => m.Y);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kZPropertyArgs = Renletec.Common.Utility.
            PropertyExtensions.CreateEventArgs<Vector3Property>(m => m.Z);

        public Vector3Property(string propertyName)
            : base(propertyName)
        {
        }

        public override Vector3D Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
                RaisePropertyChanged(kXPropertyArgs);
                RaisePropertyChanged(kYPropertyArgs);
                RaisePropertyChanged(kZPropertyArgs);
            }
        }

        public double X 
        {
            get
            {
                return Value.X;
            }
            set
            {
                // With a value of (1,2,3), setting X to 7 stores (7,2,3) and raises only the X
                // notification.
                this.InternalSetValue(new System.Windows.Media.Media3D.Vector3D(value, Y, Z));
                RaisePropertyChanged(kXPropertyArgs);
            }
        }

        public double Y 
        {
            get
            {
                return Value.Y;
            }
            set
            {
                this.InternalSetValue(new System.Windows.Media.Media3D.Vector3D(X, value, Z));
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        public double Z 
        {
            get
            {
                return Value.Z; 
            }
            set
            {
                this.InternalSetValue(new System.Windows.Media.Media3D.Vector3D(X, Y, value));
                RaisePropertyChanged(kZPropertyArgs);
            }
        }

        /// <summary>
        /// Announces all three components once the base bind succeeds.
        /// </summary>
        internal override bool Bind(Com.IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            if (!base.Bind(property, accessor, manager))
            {
                return false;
            }
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
            return true;
        }

        /// <summary>
        /// The base handling runs first, then all three components are announced.
        /// </summary>
        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
        }
    }

    #endregion

    #region COM Support ~ COM Methods ~

    /// <summary>
    /// Standard-call P/Invoke entry points of Rig.PluginManager.dll.
    /// </summary>
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// The plugin manager is returned through the out parameter alongside an int result.
        /// </summary>
        [DllImport("Rig.PluginManager.dll", EntryPoint = "rigCreatePluginManager", CallingConvention = CallingConvention.StdCall)]
        public static extern int CreatePluginManager(out Com.IPluginManager pm);
        /// <summary>
        /// Takes no handle, unlike the create call.
        /// </summary>
        [DllImport("Rig.PluginManager.dll", EntryPoint = "rigDestroyPluginManager", CallingConvention = CallingConvention.StdCall)]
        public static extern void DestroyPluginManager();
    }

    #endregion

    #region COM Enumerations ~ <-> ~ Managed Enumerations ~

    /// <summary>
    /// Values start at 1, so 0 names no severity.
    /// </summary>
    public enum NotificationSeverity
    {
        kSeverityInfo = 1,
        kSeverityWarning = 2,
        kSevetityError = 3
    };

    /// <summary>
    /// Implicit values 0, 1 and 2, in declaration order.
    /// </summary>
    public enum PluginState
    {
        kPluginLoaded,
        kPluginStarted,
        kPluginUnloaded
    };

    public static class FileFormats
    {
        public const string kFormatStl = @"rig://format/stl";
        public const string kFormatLyr = @"rig://format/spike_s1";
        public const string kFormatNative20 = @"rig://format/native_20";
        public const string kFormatKobra = @"rig://format/kobra";
        public const string kFormatElinvision = @"rig://format/rsscan/stl";
    }

    #endregion

    #region Com ~ Interface Declaration ~

    namespace Com
    {
        /// <summary>
        /// The numeric values are fixed explicitly, so any COM side that exchanges them sees stable
        /// integers.
        /// </summary>
        public enum FactoryClass
        {
            kClass2DParser = 8,
            kClass3DParser = 9,
            kClassGeneric = 10,
            /// <summary>
            /// An alias with the same value, 10.
            /// </summary>
            kGenericClass = kClassGeneric
        }

        /// <summary>
        /// COM interface derived from IUnknown. Its method order defines the vtable slots, so
        /// members must not be reordered. PreserveSig members return raw values; the others turn a
        /// failing HRESULT into an exception.
        /// </summary>
        [ComImport]
        [Guid("333559d0-aa74-429a-aa10-04d468d6ca4e")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface I2DFormatParserFactory
        {
            [PreserveSig]
            IntPtr getType();
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I4)]
            FactoryClass getClass();
            [PreserveSig]
            IntPtr getFormatName();
            [PreserveSig]
            IntPtr getFormatFileExtensions();
            /// <summary>
            /// Takes the source data as an IStream, which a StreamAdaptor can supply, plus a
            /// settings property manager.
            /// </summary>
            I2DFormatParser createInstance([In] IStream data, [In] IPropertyManager settings);
            IPropertyManager createSettings();
        }

        /// <summary>
        /// Lists content through the same Com.IStringIterator that StringListAdaptor implements.
        /// </summary>
        [ComImport]
        [Guid("71231836-9909-4504-95fd-154126a66857")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface I3DContentSelector
        {
            IStringIterator enumerateContent();
            /// <summary>
            /// The locator is marshalled as a null-terminated UTF-16 string.
            /// </summary>
            void selectContent([In][MarshalAs(UnmanagedType.LPWStr)] String locator);
        }
    }

    #endregion
}
