/*
 * Holds the settings that RenderManager.CreateInstance reads: the primary window whose handle the
 * engine receives, an optional log location, and an optional resource to preload.
 */
using System.Windows;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    public class RenderManagerInitParams
    {
        /// <summary>
        /// Leaves PreloadResource null, so CreateInstance skips preloading. PrimaryWindow must
        /// still be set, because CreateInstance rejects a null window.
        /// </summary>
        public RenderManagerInitParams()
        {
            this.LogLocation = null;
            this.PrimaryWindow = null;
        }

        public RenderManagerInitParams(Window primaryWindow, string logLocation = null, RenderResourceDescriptor preloadResource = null)
        {
            this.LogLocation = logLocation;
            this.PrimaryWindow = primaryWindow;
            this.PreloadResource = preloadResource;
        }

        /// <summary>
        /// Always builds a descriptor, even when preloadResourceLocation is null, so CreateInstance
        /// copies its Location and type into the engine parameters.
        /// </summary>
        public RenderManagerInitParams(Window primaryWindow, string logLocation = null, string preloadResourceLocation = null, Core.Resources.ResourceLocationType preloadType = Core.Resources.ResourceLocationType.File)
        {
            this.LogLocation = logLocation;
            this.PrimaryWindow = primaryWindow;
            this.PreloadResource = new RenderResourceDescriptor(preloadResourceLocation, preloadType);
        }

        public string LogLocation { get; set; }
        public Window PrimaryWindow { get; set; }
        public RenderResourceDescriptor PreloadResource { get; set; }
    }
}
