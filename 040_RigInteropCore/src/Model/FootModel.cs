/*
 * Gives managed access to a foot model's 3D-printing settings as twelve typed property handles,
 * each found by a path string inside a deferred lookup. The constructor only stores lookup lambdas
 * in LazyDisposable wrappers. Each public getter returns its wrapper's Value, and Dispose disposes
 * all twelve wrappers before the base ComObject cleanup. HasData and the hardness view controller
 * factory call the native model through COM on every access. PrintingHardnessViewController adds
 * nothing to ModelController, so it takes its identity and native destruction from that base.
 */
using System.Windows.Media.Media3D;
using Rig.Interop.Core.Geometry;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Core.Model
{
    /// <summary>
    ///  Exposes the 3D printing settings of the currently loaded foot model.
    /// </summary>
    public sealed class PrintingBlockSubmodel : ComObject
    {
        private readonly LazyDisposable<Property<PrintHardness>> m_regularHardness;
        /// <summary>
        /// Heel has a hardness and an enabled flag but no thickness, unlike rebu and contact.
        /// </summary>
        private readonly LazyDisposable<Property<PrintHardness>> m_heelHardness;
        private readonly LazyDisposable<Property<PrintHardness>> m_rebuHardness;
        private readonly LazyDisposable<Property<PrintHardness>> m_contactHardness;
        private readonly LazyDisposable<Property<bool>> m_rebuEnabled;
        private readonly LazyDisposable<Property<bool>> m_contactEnabled;
        private readonly LazyDisposable<Property<bool>> m_heelEnabled;
        private readonly LazyDisposable<Property<float>> m_rebuThickness;
        private readonly LazyDisposable<Property<float>> m_contactThickness;
        /// <summary>
        /// Wall count and top layers live under the skin path, not under the area paths.
        /// </summary>
        private readonly LazyDisposable<Property<int>> m_wallCount;
        private readonly LazyDisposable<Property<int>> m_topLayers;
        private readonly LazyDisposable<Property<PrintFirstLayer>> m_firstLayer;
        /// <summary>
        /// No FindProperty call runs here; each lambda captures this and is handed to its
        /// LazyDisposable, so a lookup happens only when the lambda is invoked.
        /// </summary>
        public PrintingBlockSubmodel()
        {
            // Each path is paired with the value type it is read as: hardness as PrintHardness,
            // enabled flags as bool, thicknesses as float and skin counts as int.
            m_regularHardness = new LazyDisposable<Property<PrintHardness>>(() => this.FindProperty<Property<PrintHardness>>("foot/3dprint/hardness/regular"));
            m_heelHardness = new LazyDisposable<Property<PrintHardness>>(() => this.FindProperty<Property<PrintHardness>>("foot/3dprint/area/heel/hardness"));
            m_rebuHardness = new LazyDisposable<Property<PrintHardness>>(() => this.FindProperty<Property<PrintHardness>>("foot/3dprint/area/rebu/hardness"));
            m_contactHardness = new LazyDisposable<Property<PrintHardness>>(() => this.FindProperty<Property<PrintHardness>>("foot/3dprint/area/contact/hardness"));
            m_rebuEnabled = new LazyDisposable<Property<bool>>(() => this.FindProperty<Property<bool>>("foot/3dprint/area/rebu/enabled"));
            m_contactEnabled = new LazyDisposable<Property<bool>>(() => this.FindProperty<Property<bool>>("foot/3dprint/area/contact/enabled"));
            m_heelEnabled = new LazyDisposable<Property<bool>>(() => this.FindProperty<Property<bool>>("foot/3dprint/area/heel/enabled"));
            m_rebuThickness = new LazyDisposable<Property<float>>(() => this.FindProperty<Property<float>>("foot/3dprint/area/rebu/thickness"));
            m_contactThickness = new LazyDisposable<Property<float>>(() => this.FindProperty<Property<float>>("foot/3dprint/area/contact/thickness"));
            m_wallCount = new LazyDisposable<Property<int>>(() => this.FindProperty<Property<int>>("foot/3dprint/skin/wall_count"));
            m_topLayers = new LazyDisposable<Property<int>>(() => this.FindProperty<Property<int>>("foot/3dprint/skin/toplayers"));
            m_firstLayer = new LazyDisposable<Property<PrintFirstLayer>>(() => this.FindProperty<Property<PrintFirstLayer>>("foot/3dprint/first_layer"));
        }
        /// <summary>
        /// Each getter returns its wrapper's Value; the wrappers themselves are released in
        /// Dispose.
        /// </summary>
        public Property<PrintHardness> RegularHardness => m_regularHardness.Value;
        public Property<PrintHardness> RebuHardness => m_rebuHardness.Value;
        public Property<PrintHardness> ContactHardness => m_contactHardness.Value;
        public Property<PrintHardness> HeelHardness => m_heelHardness.Value;
        public Property<bool> RebuEnabled => m_rebuEnabled.Value;
        public Property<bool> ContactEnabled => m_contactEnabled.Value;
        public Property<bool> HeelEnabled => m_heelEnabled.Value;
        public Property<float> RebuThickness => m_rebuThickness.Value;
        public Property<float> ContactThickness => m_contactThickness.Value;
        public Property<int> WallCount => m_wallCount.Value;
        public Property<int> TopLayers => m_topLayers.Value;
        public Property<PrintFirstLayer> FirstLayer => m_firstLayer.Value;
        /// <summary>
        /// Asked of the native model on every read, not cached.
        /// </summary>
        public bool HasData => this.GetComInterface<IFootModel>().HasData();
        public PrintingHardnessViewController CreatePrintHardnessViewController()
        {
            // The native controller is wrapped through FromRCW; disposing the returned
            // ModelController calls DestroyObject on its native object.
            return FromRCW<PrintingHardnessViewController>(GetComInterface<IFootDesignModel>().CreatePrintingHardnessViewController());
        }
        protected override void Dispose(bool disposing)
        {
            // The managed wrappers are touched only when disposing is true and this object has not
            // been disposed yet, so a repeated call or a call with disposing false skips them.
            if (disposing && !Disposed)
            {
                m_regularHardness.Dispose();
                m_heelHardness.Dispose();
                m_rebuHardness.Dispose();
                m_contactHardness.Dispose();
                m_rebuEnabled.Dispose();
                m_contactEnabled.Dispose();
                m_heelEnabled.Dispose();
                m_rebuThickness.Dispose();
                m_contactThickness.Dispose();
                m_wallCount.Dispose();
                m_topLayers.Dispose();
                m_firstLayer.Dispose();
            }
            // Base cleanup runs in every case, including repeated calls.
            base.Dispose(disposing);
        }
    }
    public sealed class PrintingHardnessViewController
        : ModelController
    {
    }
}
