/*
 * Exposes a native string list as IReadOnlyList<string>, calling the native interface on every
 * Count or indexer access with nothing cached. Enumeration goes through ReadonlyListEnumerator, so
 * each step costs one size call and one item call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Rig.Interop.Core
{
    public sealed class StringReadonlyCollection : ComObject, IReadOnlyList<string>
    {
        public string this[int index]
        {
            get
            {
                // The index is marshaled as an unsigned 32-bit value, and the returned pointer is
                // read as a null-terminated UTF-16 string, which is null if the pointer is zero.
                var comStr = GetComInterface<IStringReadonlyCollection>().GetAt(index);
                return Marshal.PtrToStringUni(comStr);
            }
        }


        public int Count
        {
            get
            {
                return GetComInterface<IStringReadonlyCollection>().GetSize();
            }
        }


        public IEnumerator<string> GetEnumerator()
        {
            return new ReadonlyListEnumerator<string>(this);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ReadonlyListEnumerator<string>(this);
        }


        [Guid("f5487ef6-0736-4f7e-92db-5052d9156cfd")]
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IStringReadonlyCollection
        {
            /// <summary>
            /// PreserveSig makes both methods return their values directly rather than through an
            /// HRESULT.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetSize();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            System.IntPtr GetAt([In, MarshalAs(UnmanagedType.U4)] int index);
        }
    }
}
