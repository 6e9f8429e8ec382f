using System;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    /// <summary>
    /// Class that allows creation of managed model instances.
    /// </summary>
    /// <seealso cref="Rig.Interop.InteropObject" />
    public class ModelManager: InteropObject
    {
        /// <summary>
        /// Process-wide singleton, read and written only under s_instanceLock.
        /// </summary>
        private static ModelManager s_pInstance = null;
        private static readonly object s_instanceLock = new object();
        private IModelEngine m_engine = null;
        private IExtensible m_extensible = null;

        /// <summary>
        ///   Raised when a manager state changes.
        /// </summary>
        public static event EventHandler<ManagerStateEventArgs> ManagerStateChanged;

        private ModelManager(IModelEngine engine)
        {
            m_engine = engine;
            // The engine may lack extension support; RegisterExtensions then does nothing.
            m_extensible = engine as IExtensible;
            Properties = new PropertyManager(engine as IPropertyManager);
        }

        /// <summary>
        /// Gets the properties managed by this instance.
        /// </summary>
        public PropertyManager Properties { get; private set; }

        /// <summary>
        /// Gets or sets the schema folder used by this model manager.
        /// </summary>
        /// <remarks>
        /// Setting the schema folder causes the model library to relead the json schemas.
        /// No new model instance must be created after set the schema folder until the schemas are reloaded.
        /// </remarks>
        public string SchemaFolder
        {
            get { return Properties.Value<string>("common/folder/schema"); }
            // Setting this reloads the schemas natively, so no model should be created until the
            // reload is done.
            set { Properties.Value<string>("common/folder/schema", value); }
        }

        /// <summary>
        /// Gets the current model engine instance.
        /// </summary>
        public static ModelManager Current { get { lock (s_instanceLock) { return s_pInstance; } } }

        /// <summary>
        /// Registers the specified extensions.
        /// </summary>
        /// <param name="extensions">The extensions.</param>
        public void RegisterExtensions(PluginManager extensions)
        {
            if (m_extensible == null || extensions?.ExtensionInterface == null) { return; }
            m_extensible.regsiterExtensions(extensions.ExtensionInterface);
        }

        /// <summary>
        /// Creates a mill block instance from a resource url.
        /// </summary>
        /// <param name="resource">The resource identifier.</param>
        /// <returns>Instance of the resource.</returns>
        public MillBlockInstance CreateMillBlockInstance(MillBlockResource resource)
        {
            Guid libraryId = resource.LibraryID;
            return new MillBlockInstance(m_engine.createMillingBlock(new ComResourceAccessorAdaptor(resource.Library.ResourceAccessor),
                resource.ResourceUrl, ref libraryId));
        }

#if SHAPE_INSTANCE // the shape cluster is out of the build: ShapeInstance is missing (README)
        /// <summary>
        /// Creates a shape instance from a resource url.
        /// </summary>
        /// <param name="resource">The resource identifier.</param>
        /// <returns>Instance of the resource.</returns>
        public ShapeInstance CreateFootShapeInstance(ShapeResource resource)
        {
            Guid libraryId = resource.LibraryID;
            return new ShapeInstance(m_engine.createFootShape(new ComResourceAccessorAdaptor(resource.Library.ResourceAccessor),
                resource.ResourceUrl, ref libraryId));
        }
#endif
        
        /// <summary>
        /// Converts the geometry from a reader to a writer instance.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="objectName">Name of the object.</param>
        public void ConvertGeometry(GeoFormatReader reader, GeoFormatWriter writer, string objectName = null)
        {
            if (reader == null) { throw new ArgumentNullException(nameof(reader)); }
            if (writer == null) { throw new ArgumentNullException(nameof(writer)); }

			// The write is nested inside the read, so both native handles are valid during the
			// conversion.
			reader.ExecuteRead((r) => { writer.ExecuteWrite((w) => { m_engine.convertGeometry(r, w, objectName); }); });
        }

		/// <summary>
        ///   Creates the instance.
        /// </summary>
        /// <returns>The created ModelManager.</returns>
        public static ModelManager CreateInstance()
        {
            lock (s_instanceLock)
            {
                if (null == s_pInstance)
                {
                    IModelEngine engine;
                    // The native engine is created only once per live singleton; later calls
                    // return the existing manager.
                    SafeNativeMethods.CreateModelEngine(out engine);

                    s_pInstance = new ModelManager(engine);
                    // This is raised inside the lock, so handlers must not call back in ways that
                    // block on this lock from another thread.
                    ManagerStateChanged?.Invoke(s_pInstance, new ManagerStateEventArgs(true));
                }

                return s_pInstance;
            }
        }

        /// <summary>
        /// The created COM object is bound with lifetime control, so the model owns it and native
        /// code must not keep it.
        /// </summary>
        internal void CreateModel(ModelBase model, string modelType)
        {
            ModelCreateParams createParams = new ModelCreateParams();
            createParams.modelType = modelType;

            model.Bind(m_engine.createModel(ref createParams), true);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="InteropObject"/> is reclaimed by garbage collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A missing engine means it was already released, which makes a repeated Dispose do
            // nothing.
            if (null == m_engine) { return; }

            // This is raised before any release, so listeners such as milling blocks can tear down
            // while the engine still exists.
            ManagerStateChanged?.Invoke(s_pInstance, new ManagerStateEventArgs(false));

            lock (s_instanceLock)
            {
                s_pInstance = null;
            }

            m_extensible = null;
            // All wrapper references to the engine are released before the native engine is
            // destroyed.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_engine);
            m_engine = null;

            SafeNativeMethods.DestroyModelEngine();
        }
    }
}
