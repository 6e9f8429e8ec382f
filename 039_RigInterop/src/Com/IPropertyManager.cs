using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Lookup of named properties. findProperty and enumerateProperties are not PreserveSig, so an
    /// error HRESULT throws. A missing name yields null rather than an exception. hasProperty
    /// returns a one-byte bool and can be checked first.
    /// </summary>
    [ComImport, Guid("1adf7eb5-de40-4d40-95be-e17b09765b7f"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyManager
    {
        /// <summary>
        /// search for a property with given name
        /// </summary>
        /// <param name="name">property name to find</param>
        /// <returns>IProperty interface on new item, or null if not exist</returns>
        IProperty findProperty([In] string name);

        /// <summary>
        /// enumerate all dynamic properties added
        /// </summary>
        /// <returns>Iterator interface on enumeration state</returns>
        IStringIterator enumerateProperties();

        /// <summary>
        /// query existense of a named property
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <returns>true or false</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasProperty([In] string name);
    }
}
