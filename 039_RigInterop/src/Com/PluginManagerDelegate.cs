/*
 * Internal plugin manager callback: manager, raw name pointer, and the plugin's state.
 */
using System;

namespace Rig.Interop.Com;

internal delegate void PluginManagerDelegate(IPluginManager pm, IntPtr name, PluginState state);
