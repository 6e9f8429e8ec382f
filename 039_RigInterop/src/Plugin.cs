/*
 * Wraps one native plugin. The version is read once at construction, while Uid, Name, FilePath and
 * State are read from the native object on every access.
 */
using System;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class Plugin : InteropObject
    {
        internal Plugin(IPlugin plugin)
        {
            m_plugin = plugin;
            // The native version pointer is copied into a NativeVersion struct and turned into a
            // managed Version.
            this.Version = ((NativeVersion)Marshal.PtrToStructure(m_plugin.getVersion(), typeof(NativeVersion))).ToVersion(); 
        }

        public Guid Uid
        {
            // Each call copies the GUID out of the native memory the pointer refers to.
            get { return (Guid)Marshal.PtrToStructure(m_plugin.getUid(), typeof(Guid)); }
        }

        public string Name
        {
            get { return Marshal.PtrToStringUni(m_plugin.getDisplayName()); }
        }

        public string FilePath
        {
            get { return Marshal.PtrToStringUni(m_plugin.getFilePath()); }
        }

        public PluginState State
        {
            get { return m_plugin.getState(); }
        }

        public Version Version
        {
            get;
            private set;
        }

        protected override void Dispose(bool disposing)
        {
            m_plugin = null;
        }

        private IPlugin m_plugin = null;
    }
}
