/*
 * Exposes a native 3D vector property as a WPF Vector3D over COM, exchanging values as Vec3, whose
 * extra padding float makes the native struct four floats wide. Whole-value writes narrow X, Y and
 * Z to float and send a zero pad. Each per-coordinate setter reads the native Vec3, replaces one
 * field, writes it back inside a SuspendUpdate scope, then raises Value and that coordinate's
 * notification.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

namespace Rig.Interop.Core.Geometry
{
    /// <summary>
    /// An implementation of a Vector3 property.
    /// </summary>
    public class Vector3Property : StructProperty<Vector3D>
    {
        /// <summary>
        /// Method order fixes which native slot each call uses after IUnknown, so it has to stay in
        /// step with the native interface.
        /// </summary>
        [ComImport]
        [Guid("9c0be2af-ceb6-44fa-b7c8-70e443b54871")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IVector3Property
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            /// <summary>
            /// Returns a pointer to a native Vec3, which is copied out with PtrToStructure together
            /// with its padding float.
            /// </summary>
            [PreserveSig]
            IntPtr GetValue();

            [PreserveSig]
            void SetValue(
                [In] ref Vec3 value);
        }

        /// <summary>
        /// Retrieves the current value of the property.
        /// </summary>
        public override Vector3D Value
        {
            get
            {
                return (Vector3D)Marshal.PtrToStructure<Vec3>(
                    GetComInterface<IVector3Property>().GetValue());
            }
            set
            {
                var nativeInterface = GetComInterface<IVector3Property>();
                // Vec3 converts each double to float, so fine values lose precision, e.g. 0.1
                // becomes about 0.10000000149.
                var nativeValue = new Vec3(value.X, value.Y, value.Z);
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
                var nativeInterface = GetComInterface<IVector3Property>();
                // The pad read here is written back unchanged, while Y and Z keep their native
                // float values.
                var value_ = Marshal.PtrToStructure<Vec3>(nativeInterface.GetValue());

                value_.x = (float)value;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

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
                var nativeInterface = GetComInterface<IVector3Property>();
                var value_ = Marshal.PtrToStructure<Vec3>(nativeInterface.GetValue());

                value_.y = (float)value;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Y");
            }
        }

        /// <summary>
        /// Retrieves or sets the z-coordinate of the vector property.
        /// </summary>
        public double Z
        {
            get { return Value.Z; }
            set
            {
                var nativeInterface = GetComInterface<IVector3Property>();
                var value_ = Marshal.PtrToStructure<Vec3>(nativeInterface.GetValue());

                // Follows the same pattern as X and Y, so each single-coordinate write issues its
                // own native SetValue.
                value_.z = (float)value;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Z");
            }
        }

        public static implicit operator Point3D(Vector3Property property)
        {
            // Reads the native value straight into a Point3D, so the result has the same
            // coordinates as Value without the Vector3D step.
            return (Point3D)Marshal.PtrToStructure<Vec3>(
                property.GetComInterface<IVector3Property>().GetValue());
        }

        /// <summary>
        /// Notifies listeners that each coordinate changed.
        /// </summary>
        protected override void NotifyStructChanged()
        {
            // Value is not raised here, only the three coordinate names.
            NotifyPropertyChanged("X");
            NotifyPropertyChanged("Y");
            NotifyPropertyChanged("Z");
        }
    }
}
