/*
 * Holds a native 2D parser and lends it to callers through ExecuteRead. It subscribes to the
 * static PluginManager.ManagerStateChanged event. When the manager reports it is no longer
 * available, it unsubscribes, drops the parser and fully releases the parser's COM object.
 */
using System;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class OverlayFormatParser : InteropObject
    {
        internal OverlayFormatParser(I2DFormatParser parser)
        {
            m_parser = parser;
            PluginManager.ManagerStateChanged += OnPluginManagerStateChanged;
        }

        public void ExecuteRead(Action<I2DFormatParser> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // After disposal m_parser is null, so the action then receives null.
            action(m_parser);
        }

        protected override void Dispose(bool disposing)
        {
            PluginManager.ManagerStateChanged -= OnPluginManagerStateChanged;
            m_parser = null;
        }

        private void OnPluginManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (e.ManagerAvalibale)
                return;

            // The parser is copied first because Dispose clears m_parser, and the release below
            // must still reach the COM object.
            object parser = m_parser;
            Dispose(true);
            if (parser != null)
                Marshal.FinalReleaseComObject(parser);
        }

        private I2DFormatParser m_parser;
    }
}
