/*
 * Callback shape that receives an IScanerDevice as its sole input argument.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    internal delegate void ScanerEventDelegate([In] IScanerDevice device);
}
