using System;

namespace Renletec.Common.UAC.Client {
    /// <summary>
    /// Open and keep an elevation, released automatically
    /// </summary>
    public sealed class ScopedUacContext : IDisposable {
        
        UacServer m_server;

        /// <summary>
        /// Build an elevated context
        /// </summary>
        public ScopedUacContext() {
            // Each context adds one reference to the shared elevated server.
            m_server = UacServer.GetInstance();
        }

        /// <summary>
        /// Release context
        /// </summary>
        ~ScopedUacContext() {
            ReleaseContext();
        }

        /// <summary>
        /// Release elevation
        /// </summary>
        public void Dispose() {
            ReleaseContext();
            GC.SuppressFinalize(this);
        }

        private void ReleaseContext() {
            // Clearing m_server after the first release makes Dispose and the finalizer give the
            // reference back only once.
            if (m_server != null) {
                UacServer.RevertElevation();
                m_server = null;
            }
        }
    }
}
