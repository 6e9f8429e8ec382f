/*
 * Process-wide registry of overlay parser factories. Current lazily creates one instance under a
 * lock, and Initialize fills the inherited factory list from the plugin manager's 2D parser types.
 * Dispose clears the instance, so the next read of Current builds a fresh one.
 */
using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class OverlayManager : FormatManager<OverlayFactory>
    {
        protected OverlayManager()
        {
        }

        public static OverlayManager Current
        {
            get
            {

                lock (s_instanceLock)
                {
                    if (s_instance == null)
                        s_instance = new OverlayManager();
                    return s_instance;
                }
            }
        }

        public override void Initialize()
        {
            // If no plugin manager has been created yet, Initialize leaves the list empty.
            if (PluginManager.Current == null)
                return;

            var types = PluginManager.Current.EnumerateClassTypeNames(FactoryClass.kClass2DParser);
            if (types == null)
                return;

            foreach (var type in types)
            {
                try {

                    // Factories that are not I2DFormatParserFactory are skipped. Any exception for
                    // one type is swallowed, so the remaining types are still tried.
                    var factory = PluginManager.Current.GetClassFactory(FactoryClass.kClass2DParser, type) as I2DFormatParserFactory;
                    if (factory != null)
                        m_factories.Add(new OverlayFactory(factory));

                } catch (Exception)
                {
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            lock (s_instanceLock)
                s_instance = null;
        }

        private static OverlayManager s_instance = null;
        private static Object s_instanceLock = new Object();
    }
}
