using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    /// <summary>
    /// Process-wide wrapper around the single native engine. All access goes through CreateInstance
    /// and Current.
    /// </summary>
    public class RenderManager : InteropObject
    {
        static RenderManager s_pInstance = null;

        static readonly object s_instanceLock = new object();

        /// <summary>
        /// Gets the currently initialized instance of RenderManager.
        /// </summary>
        public static RenderManager Current
        {
            get
            {
                lock (s_instanceLock)
                {
                    return s_pInstance;
                }
            }
        }

        /// <summary>
        /// Creates an instance of RenderManager
        /// </summary>
        /// <param name="initParams">The initialization parameters. Their primary window is the parent for all other embedded visual components.</param>
        /// <returns></returns>
        public static RenderManager CreateInstance(RenderManagerInitParams initParams)
        {
            lock (s_instanceLock)
            {
                // A second call returns the existing engine, and the new parameters are ignored,
                // including the window.
                if (s_pInstance != null)
                {
                    return s_pInstance;
                }

                if (initParams == null)
                {
                    throw new ArgumentException("initParams");
                }

                if (initParams.PrimaryWindow == null)
                {
                    throw new ArgumentException("initParams.PrimaryWindow");
                }

                EngineInitParams engineParams = new EngineInitParams();

                engineParams.logLocation = initParams.LogLocation;
                if (initParams.PreloadResource != null)
                {
                    engineParams.preloadResourceLocation = initParams.PreloadResource.Location;
                    engineParams.preloadLocationType = initParams.PreloadResource.LocationType;
                }
                // The window must already have a native handle, or the engine gets a zero HWND. In
                // WPF the handle exists only after the window has been shown or its source
                // created.
                engineParams.hwndPrimary = new WindowInteropHelper(initParams.PrimaryWindow).Handle;
                engineParams.flags = EngineInitFlags.kEngineWpfMode;
                engineParams.hwndKind = HwndKind.kHwndIsExternal;

                I3DEngine engine;
                // The engine is created while the lock is held, so concurrent callers cannot
                // create two engines.
                SafeNativeMethods.Create3DEngine(ref engineParams, out engine);
                if (engine == null)
                {
                    throw new InvalidOperationException("The native engine could not be created.");
                }
                s_pInstance = new RenderManager(engine, initParams.PrimaryWindow);
                if (s_pInstance != null)
                {
                    // Raised inside the lock. Handlers that call CreateInstance on the same thread
                    // re-enter the lock and get the new instance.
                    if (ManagerStateChanged != null)
                    {
                        ManagerStateChanged(s_pInstance, new ManagerStateEventArgs(true));
                    }
                }
                return s_pInstance;
            }
        }

        /// <summary>
        /// Occurs whenever a render manager state has changed
        /// </summary>
        public static event EventHandler<ManagerStateEventArgs> ManagerStateChanged;

        private RenderManager(I3DEngine engine, Window primaryWindow)
        {
            this.m_engine = engine;
            this.Properties = new PropertyManager(engine as IPropertyManager);

            I3DEngineEvents engineEvents = engine as I3DEngineEvents;
            if (engineEvents != null)
            {
                // The delegates are kept in fields so the GC does not collect them while native
                // code still holds them. The same fields are used again to detach.
                this.m_resourceDelegate = InternalResourceLoad;
                this.m_colorTableChangedDelegate = InternalColorTableChanged;

                engineEvents.attachResourceLoad(this.m_resourceDelegate);
                engineEvents.attachResourceParsing(this.m_resourceDelegate);
                engineEvents.attachColorTableChanged(this.m_colorTableChangedDelegate);
            }

            // Closing the primary window tears down the engine for the whole process.
            primaryWindow.Closed += PrimaryWindow_Closed;
        }

        /// <summary>
        /// Adds a location for the engine to search when trying to load resources. The parameter "resourceGroup" can be used
        /// to organize locations into categories, which can then be loaded in separate chunks instead of all at once.
        /// </summary>
        public bool AddResourceLocation(RenderResourceDescriptor resource)
        {
            if (resource == null)
            {
                throw new ArgumentException("resource");
            }

            if (string.IsNullOrEmpty(resource.Location))
            {
                throw new ArgumentException("resource.Location");
            }

            try
            {
                // Returns false only for a COMException. Other exceptions propagate to the caller.
                this.m_engine.addResourceLocation(resource.Location, resource.LocationType, resource.ResourceGroup);
            }
            catch (COMException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Instructs the engine to load resources from one or more locations already added by the AddResourceLocation() method.
        /// </summary>
        /// <returns></returns>
        public bool LoadResourceGroup(string resourceGroup = null)
        {
            try
            {
                // A null group is passed to the engine as is.
                this.m_engine.loadResources(resourceGroup);
            }
            catch (COMException)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Unloads all resources in a group.
        /// </summary>
        public void UnloadResourceGroup(string resourceGroup = null)
        {
            this.m_engine.unloadResources(resourceGroup);
        }

        /// <summary>
        /// Applies a color table to the rendering engine. The color table will then be used for all subsequently-rendered visual trees.
        /// </summary>
        /// <param name="colorTable">The color table to apply. Specify null to clear the current color table.</param>
        public void SetColorTable(ColorTableInstance colorTable)
        {
            if (colorTable != null)
            {
                colorTable.Apply(this.m_engine);   
            }
            else
            {
                this.m_engine.selectColorTable(null);
            }
        }

        /// <summary>
        /// Gets the currently-selected color table
        /// </summary>
        public ColorTableInstance GetColorTable()
        {
            // Checking first avoids wrapping a null COM pointer when no table is selected.
            if (!this.m_engine.hasColorTable())
            {
                return null;
            }

            var comObject = this.m_engine.getColorTable();
            return Rig.Interop.Core.ComObject.FromRCW<ColorTableInstance>(comObject);
        }


        /// <summary>
        /// The PropertyManager is used to access global rendering engine settings. Values set here will affect all rendering performed by the engine.
        /// </summary>
        public PropertyManager Properties { get; private set; }

        /// <summary>
        /// The folder that contains appearance XSD schemas, which must be available for on-disk parsing of appearance configurations.
        /// </summary>
        public string SchemaFolder
        {
            // Stored as a global engine property under this key. It is not cached here.
            get { return Properties.Value<string>("common/folder/schema"); }
            set { Properties.Value<string>("common/folder/schema", value); }
        }

        /// <summary>
        /// Gets the supported feature set of the rendering engine.
        /// </summary>
        public RenderSystemCaps RenderSystemCaps
        {
            get
            {
                return (RenderSystemCaps)this.m_engine.getRenderCaps();
            }
        }

        /// <summary>
        /// Occurs when engine resources are loaded or initialized.
        /// </summary>
        public event EventHandler<EngineResourceEventArgs> ResourceLoad;

        /// <summary>
        /// Occurs when the color table is changed.
        /// </summary>
        public event EventHandler ColorTableChanged;

        /// <summary>
        /// Disposes the current singleton if it is still this instance.
        /// </summary>
        private void PrimaryWindow_Closed(object sender, EventArgs e)
        {
            if (s_pInstance != null && object.ReferenceEquals(s_pInstance, this))
            {
                s_pInstance.Dispose();
            }
        }

        private void InternalResourceLoad(IntPtr name, ResourceState state)
        {
            if (this.ResourceLoad != null)
            {
                // The native name is a UTF-16 pointer. It is copied into a managed string before
                // the handler runs.
                this.ResourceLoad(this, new EngineResourceEventArgs(Marshal.PtrToStringUni(name), state));
            }
        }

        private void InternalColorTableChanged(I3DEngine engine)
        {
            if (this.ColorTableChanged != null)
            {
                this.ColorTableChanged(this, new EventArgs()); 
            }
        }

        internal object CreateViewObject(string presenterType, Size size)
        {
            ViewCreateParams viewParams = new ViewCreateParams();
            viewParams.rtType = "rigrt://class/wpf";
            viewParams.presenterType = presenterType;
            // The WPF size is truncated to whole pixels, so 300.7 becomes 300. Negative sizes are
            // not checked before the cast.
            viewParams.rtParams.width = (uint)size.Width;
            viewParams.rtParams.height = (uint)size.Height;
            return m_engine.createView(ref viewParams);
        }

        /// <summary>
        /// libraryId is copied to a local because the native call takes it by reference.
        /// </summary>
        public ColorTableInstance CreateColorTableInstance(ColorTableResource resource)
        {
            Guid libraryId = resource.LibraryID;
            var comInst = m_engine.createColorTable(new ComResourceAccessorAdaptor(resource.Library.ResourceAccessor), resource.ResourceUrl, ref libraryId);
            return Rig.Interop.Core.ComObject.FromRCW<ColorTableInstance>(comInst);
        }

        protected override void Dispose(bool disposing)
        {
            // A null engine marks this instance as disposed, which makes later calls no-ops.
            if (this.m_engine == null)
            {
                return;
            }

            // Listeners, such as color tables, are told first so they release their COM objects
            // while the engine still exists.
            var eh = ManagerStateChanged;
            if (eh != null)
            {
                eh(this, new ManagerStateEventArgs(false));
            }

            // Ensure thread safety when accessing Singleton instance.
            lock (s_instanceLock)
            {
                s_pInstance = null;
            }

            // Detach events
            I3DEngineEvents engineEvents = this.m_engine as I3DEngineEvents;
            if (this.m_resourceDelegate != null)
            {
                engineEvents.detachResourceLoad(this.m_resourceDelegate);
                engineEvents.detachResourceParsing(this.m_resourceDelegate);
                this.m_resourceDelegate = null;
            }

            if (this.m_colorTableChangedDelegate != null)
            {
                engineEvents.detachColorTableChanged(this.m_colorTableChangedDelegate);
                this.m_colorTableChangedDelegate = null;
            }


            // Properties wraps an engine interface, so it is disposed before the engine RCW is
            // released.
            this.Properties.Dispose();
            this.Properties = null;

            // The RCW is released fully before Destroy3DEngine, so no managed reference outlives
            // the native engine.
            Marshal.FinalReleaseComObject(this.m_engine);
            this.m_engine = null;
            SafeNativeMethods.Destroy3DEngine();
        }

        private I3DEngine m_engine;
        private EngineResourceDelegate m_resourceDelegate;
        private EngineEventDelegate m_colorTableChangedDelegate;
    }
}
