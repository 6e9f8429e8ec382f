using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Base property interface. getName returns a raw pointer to a native string, so marshal it
    /// with Marshal.PtrToStringUni or similar. The string is not freed by the marshaler, so
    /// ownership stays with the host. isReadOnly marshals a one-byte bool, which matches a native
    /// bool rather than a four-byte BOOL.
    /// </summary>
    [ComImport, Guid("76b26139-853e-45c0-bf1d-bd85dc37a9b9"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProperty
    {
        /// <summary>
        /// query readonly state
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isReadOnly();

        /// <summary>
        /// query property name
        /// </summary>
        /// <returns>pointer to the name string</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getName();
    }

    /// <summary>
    /// Interface to events on IProperty
    /// </summary>

    [ComImport, Guid("127e6b1d-991a-46f2-b4c9-20b3ba238fda"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyEvents
    {

        /// <summary>
        /// attach a property change notifier delegate
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void attachPropertyChanged([In, MarshalAs(UnmanagedType.FunctionPtr)] PropertyChangedDelegate d);

        /// <summary>
        /// detach previously attached property change delegate
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void detachPropertyChanged([In, MarshalAs(UnmanagedType.FunctionPtr)] PropertyChangedDelegate d);
    }
}
