/*
 * A parameterless callback that IPropertyEvents hands to native code as a function pointer.
 */
namespace Rig.Interop.Core;

public delegate void PropertyChangedDelegate();
