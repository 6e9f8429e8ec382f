/*
 * Property change callback, receiving the property that changed and a tag pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com;

public delegate void PropertyChangedDelegate([In] IProperty prop, [In] IntPtr tag);
