/*
 * Wraps three native enum-valued properties over COM, each as a sealed Property subclass with its
 * own interface. The enums cross the boundary as unsigned 32-bit integers and are returned and
 * accepted directly rather than through a pointer. Each Value access fetches the interface again
 * and makes one native call.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace Rig.Interop.Core.Model
{
    internal sealed class PrintFirstLayerProperty : Property<PrintFirstLayer>
    {
        /// <summary>
        /// The slot order IsReadOnly, GetValue, SetValue after IUnknown is shared by all three
        /// interfaces and has to match the native vtable.
        /// </summary>
        [ComImport]
        [Guid("232cccd8-eceb-4882-b881-3c53f26d245b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IPrintFirstLayerProperty
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            /// <summary>
            /// With U4 marshalling, each enum's numeric values have to equal the native ones; a
            /// renumbered member would read or write a different native setting.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            PrintFirstLayer GetValue();

            [PreserveSig]
            void SetValue([In, MarshalAs(UnmanagedType.U4)] PrintFirstLayer value);
        }

        public override PrintFirstLayer Value
        {
            // Nothing is cached, so each read reflects the native value at the moment of the call.
            get { return GetComInterface<IPrintFirstLayerProperty>().GetValue(); }
            set { GetComInterface<IPrintFirstLayerProperty>().SetValue(value); }
        }
    }

    internal sealed class PrintHardnessProperty : Property<PrintHardness>
    {
        [ComImport]
        [Guid("55167d16-e739-4c03-84e5-ac15ac7aaaa9")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IPrintHardnessProperty
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            PrintHardness GetValue();

            [PreserveSig]
            void SetValue([In, MarshalAs(UnmanagedType.U4)] PrintHardness value);
        }

        public override PrintHardness Value
        {
            // Writes go straight to the native SetValue, and this class raises no managed
            // notification.
            get { return GetComInterface<IPrintHardnessProperty>().GetValue(); }
            set { GetComInterface<IPrintHardnessProperty>().SetValue(value); }
        }
    }

    internal sealed class ShapeUsageProperty : Property<ShapeUsage>
    {
        [ComImport]
        [Guid("032d0ab7-16d4-434d-aa6a-2816e5dcc821")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IShapeUsageProperty
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsReadOnly();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            ShapeUsage GetValue();

            [PreserveSig]
            void SetValue([In, MarshalAs(UnmanagedType.U4)] ShapeUsage value);
        }

        public override ShapeUsage Value
        {
            get { return GetComInterface<IShapeUsageProperty>().GetValue(); }
            set { GetComInterface<IShapeUsageProperty>().SetValue(value); }
        }
    }
}
