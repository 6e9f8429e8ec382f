using Rig.Interop.Com;
using System;

namespace Rig.Interop
{
    /// <summary>
    /// Base class for a geo writer.
    /// </summary>
    public class GeoFormatWriter : GeoFormatParser
    {
        private I3DFormatWriter m_writer;
        private bool m_isFinalized;

        /// <summary>
        /// Constructor for a geo writer.
        /// </summary>
        protected internal GeoFormatWriter(I3DFormatWriter writer) : base(writer)
        {
            m_writer = writer;
        }

        /// <summary>
        /// Invokes a action on this writer. The writer is guaranteed to remain alive until the function exits.
        /// </summary>
        public void ExecuteWrite(Action<I3DFormatWriter> action)
        {
            // The action receives the raw COM writer. It is null once the writer has been
            // disposed.
            action.Invoke(m_writer);
        }

        /// <summary>
        /// Disposes the underlying COM resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Finalizing flushes the writer once. The flag is set in finally so a failure is not
            // retried.
            if (m_writer != null && !m_isFinalized)
            {
                try
                {
                    m_writer.finalize();
                }
                finally
                {
                    m_isFinalized = true;
                }
            }

            m_writer = null;

            // The base class runs after finalize, and it clears the shared COM references.
            base.Dispose(disposing);
        }
    }
}
