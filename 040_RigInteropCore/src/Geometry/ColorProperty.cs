/*
 * Exposes a native RGBA color property as a WPF Color through a COM interface. Reads copy the
 * native four-float NColor from the pointer returned by GetValue and convert it, and writes build
 * an NColor and pass it by reference. Each channel setter reads the current native value, replaces
 * one float, writes it back inside a SuspendUpdate scope, and only afterwards raises change
 * notifications for Value and that channel.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Rig.Interop.Core.Geometry
{
    /// <summary>
    /// An implementation of a color property.
    /// </summary>
    public class ColorProperty : StructProperty<Color>
    {
        /// <summary>
        /// The declaration order of these methods fixes their slots after IUnknown, so reordering
        /// or inserting a method would call the wrong native entry.
        /// </summary>
        [ComImport]
        [Guid("9c0be2af-ceb6-44fa-b7c8-70e443b54878")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IColorProperty
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            /// <summary>
            /// Returns a pointer to a native NColor, which Value copies out with PtrToStructure.
            /// </summary>
            [PreserveSig]
            IntPtr GetValue();

            [PreserveSig]
            void SetValue(
                [In] ref NColor value);
        }

        /// <summary>
        /// Retrieves the current value of the property.
        /// </summary>
        public override Color Value
        {
            get
            {
                return (Color)Marshal.PtrToStructure<NColor>(
                    GetComInterface<IColorProperty>().GetValue());
            }
            set
            {
                var nativeInterface = GetComInterface<IColorProperty>();
                var nativeColor = new NColor(value);
                nativeInterface.SetValue(ref nativeColor);
            }
        }

        /// <summary>
        /// Retrieves or sets the red component of the color property.
        /// </summary>
        public byte R
        {
            get { return Value.R; }
            set
            {
                var nativeInterface = GetComInterface<IColorProperty>();
                // Reading the native NColor rather than Value keeps the other three channels at
                // their exact float values instead of round-tripping them through bytes.
                var value_ = Marshal.PtrToStructure<NColor>(nativeInterface.GetValue());

                // A byte is scaled into the 0..1 range, e.g. 128 becomes about 0.502.
                value_.r = value / 255.0f;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                // Listeners bound to either the whole color or this one channel are told of the
                // change.
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("R");
            }
        }

        /// <summary>
        /// Retrieves or sets the green component of the color property.
        /// </summary>
        public byte G
        {
            get { return Value.G; }
            set
            {
                var nativeInterface = GetComInterface<IColorProperty>();
                var value_ = Marshal.PtrToStructure<NColor>(nativeInterface.GetValue());

                value_.g = value / 255.0f;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("G");
            }
        }

        public byte B
        {
            get { return Value.B; }
            set
            {
                var nativeInterface = GetComInterface<IColorProperty>();
                var value_ = Marshal.PtrToStructure<NColor>(nativeInterface.GetValue());

                value_.b = value / 255.0f;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("B");
            }
        }

        /// <summary>
        /// Alpha channel; its setter follows the same read, replace, write and notify steps as R.
        /// </summary>
        public byte A
        {
            get { return Value.A; }
            set
            {
                var nativeInterface = GetComInterface<IColorProperty>();
                var value_ = Marshal.PtrToStructure<NColor>(nativeInterface.GetValue());

                value_.a = value / 255.0f;
                using (new SuspendUpdate(this))
                    nativeInterface.SetValue(ref value_);

                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("A");
            }
        }

        /// <summary>
        /// Notifies listeners that each color component changed.
        /// </summary>
        protected override void NotifyStructChanged()
        {
            // Raises the per-channel names; Value is not raised here.
            NotifyPropertyChanged("R");
            NotifyPropertyChanged("G");
            NotifyPropertyChanged("B");
            NotifyPropertyChanged("A");
        }
    }
}
