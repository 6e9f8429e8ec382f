/*
 * Exposes a native 2D vector property as a WPF Vector over COM, using Vec2 as the two-float layout
 * passed to and from the native side. Whole-value writes narrow both coordinates to float. Each
 * per-coordinate setter reads the native Vec2, changes one field, writes it back in a
 * SuspendUpdate scope and then raises notifications. The implicit Point conversion reads the same
 * native value without going through Value.
 */
using System;
using System.Runtime.InteropServices;

using System.Windows;

namespace Rig.Interop.Core.Geometry
{
    /// <summary>
    /// An implementation of a Vector2 property.
    /// </summary>
    public class Vector2Property : StructProperty<Vector>
    {
        [ComImport]
        [Guid("9c0be2af-ceb6-44fa-b7c8-70e443b54870")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IVector2Property
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            /// <summary>
            /// Returns a pointer to a native Vec2 that callers copy out with PtrToStructure.
            /// </summary>
            [PreserveSig]
            IntPtr GetValue();

            [PreserveSig]
            void SetValue(
                [In] ref Vec2 value);
        }

        /// <summary>
        /// Retrieves the current value of the property.
        /// </summary>
        public override Vector Value
        {
            get
            {
                return (Vector)Marshal.PtrToStructure<Vec2>(
                    GetComInterface<IVector2Property>().GetValue());
            }
            set
            {
                var nativeInterface = GetComInterface<IVector2Property>();
                // Narrowing to float means 0.1 is stored and read back as about 0.10000000149.
                var nativeValue = new Vec2(value.X, value.Y);
                nativeInterface.SetValue(ref nativeValue);
            }
        }

        /// <summary>
        /// Retrieves or sets the x-coordinate of the vector property.
        /// </summary>
        public double X
        {
            get { return Value.X; }
            set
            {
                var nativeInterface = GetComInterface<IVector2Property>();
                // Starting from the native value leaves Y untouched rather than rebuilding it from
                // a double.
                var value_ = Marshal.PtrToStructure<Vec2>(nativeInterface.GetValue());

                value_.x = (float)value;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                // Value is raised alongside X so that bindings to the whole vector refresh too.
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("X");
            }
        }

        /// <summary>
        /// Retrieves or sets the y-coordinate of the vector property.
        /// </summary>
        public double Y
        {
            get { return Value.Y; }
            set
            {
                var nativeInterface = GetComInterface<IVector2Property>();
                var value_ = Marshal.PtrToStructure<Vec2>(nativeInterface.GetValue());

                value_.y = (float)value;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Y");
            }
        }

        /// <summary>
        /// Gives the current native value as a Point, e.g. a stored (1.5, 2) yields Point (1.5, 2).
        /// </summary>
        public static implicit operator Point(Vector2Property property)
        {
            return (Point)Marshal.PtrToStructure<Vec2>(
                property.GetComInterface<IVector2Property>().GetValue());
        }
        /// <summary>
        /// Notifies listeners that each coordinate changed.
        /// </summary>
        protected override void NotifyStructChanged()
        {
            // Only the coordinate names are raised here.
            NotifyPropertyChanged("X");
            NotifyPropertyChanged("Y");
        }
    }
}
