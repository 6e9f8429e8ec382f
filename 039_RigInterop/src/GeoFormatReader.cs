using Rig.Interop.Com;
using System;

namespace Rig.Interop
{
    /// <summary>
    /// Base class for a geo reader.
    /// </summary>
    public class GeoFormatReader : GeoFormatParser
    {
        private I3DFormatReader m_reader;
        private bool m_isFinalized;

        /// <summary>
        /// Constructor for a geo reader. This takes an inherited version of RigGeoReader.
        /// </summary>
        protected internal GeoFormatReader(I3DFormatReader reader) : base(reader)
        {
            m_reader = reader;
        }

        /// <summary>
        /// Invokes a action on this reader. The reader is guaranteed to remain alive until the function exits.
        /// </summary>
        public void ExecuteRead(Action<I3DFormatReader> action)
        {
            // The action receives the raw COM reader. It is null once the reader has been
            // disposed.
            action.Invoke(m_reader);
        }

        /// <summary>
        /// Disposes the underlying COM resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // finalize is called at most once. m_isFinalized is set even when finalize throws, so
            // a second Dispose does not repeat it.
            if(m_reader != null && !m_isFinalized)
            {
                try
                {
                    m_reader.finalize();
                }
                finally
                {
                    m_isFinalized = true;
                }
            }

            m_reader = null;

            // The base class runs last, so the content selector stays set while finalize runs.
            base.Dispose(disposing);
        }
    }
}
