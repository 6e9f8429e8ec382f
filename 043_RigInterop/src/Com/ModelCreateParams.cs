/*
 * Parameter block whose string marshals as a pointer to null-terminated UTF-16.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    struct ModelCreateParams
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string modelType; 
    }
}
