using System;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a repository for both Import and Export 3D parsers within RIG.
    /// </summary>
    public sealed class GeoFormatManager : FormatManager<GeoFormatFactory>
    {
        /// <summary>
        /// Private constructor to ensure single-instancing
        /// </summary>
        private GeoFormatManager()
        { }

        /// <summary>
        /// The lazily created singleton is guarded by s_instanceLock. Dispose clears it, so Current
        /// creates a new one afterwards.
        /// </summary>
        private static GeoFormatManager s_instance = null;
        private static readonly object s_instanceLock = new object();

        /// <summary>
        /// Access the current geo formatter manager, if available.
        /// </summary>
        public static GeoFormatManager Current
        {
            get 
            {
                // Creation happens under the lock, so concurrent callers always share one
                // instance.
                lock(s_instanceLock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new GeoFormatManager();
                    }
                    return s_instance; 
                }
            }
        }

        /// <summary>
        /// Initializes the geo formatter manager.
        /// </summary>
        public override void Initialize()
        {
            // Without a plug-in manager the list stays empty. Calling Initialize again later can
            // still fill it.
            if (PluginManager.Current == null)
            {
                return;
            }

            // Nothing is cleared first, so calling Initialize twice without a release adds
            // duplicates. The indexer then returns the first.
            var factoryNames = PluginManager.Current.EnumerateClassTypeNames(Com.FactoryClass.kClass3DParser);

            foreach (var name in factoryNames)
            {
                // One factory that fails to load is skipped, so it does not stop the others from
                // registering.
                try
                {
                    var parser = PluginManager.Current.GetClassFactory(Com.FactoryClass.kClass3DParser, name) as Com.I3DFormatParserFactory;
                    // A class factory that does not implement the 3D parser interface is ignored
                    // silently.
                    if (parser != null)
                    {
                        m_factories.Add(new GeoFormatFactory(parser));
                    }
                }
                catch (Exception) 
                {
                }
            }

        }


        /// <summary>
        /// Handle the call for dispose to ensure the static instance is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Factories are released before the static slot is cleared, so the next call to
            // Current starts empty.
            base.Dispose(disposing);
            lock (s_instanceLock)
            {
                s_instance = null;
            }
        }
    }
}
