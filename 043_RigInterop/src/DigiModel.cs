using System;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Renletec.Common.Utility;
using Rig.Interop.Com;
using Rig.Interop.Core.Geometry;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    /// <summary>
    /// Represents a digitizer model.
    /// </summary>
    /// <seealso cref="Rig.Interop.ModelBase" />
    public class DigiModel : ModelBase
    {
        /// <summary>
        /// Cached typed view of the bound COM object; it is null when unbound.
        /// </summary>
        private IFootModel m_footModel = null;
        private FootModelDelegate m_isDirtyChangedDelegate = null;
        /// <summary>
        /// The handlers are held in fields so native callbacks keep their delegates alive until
        /// they are detached.
        /// </summary>
        private FootModelDelegate m_isCompatibleChangedDelegate = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigiModel"/> class.
        /// </summary>
        public DigiModel() : base("rigmd://class/digitizer")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigiModel"/> class.
        /// </summary>
        /// <param name="modelType">Type of the model to create.</param>
        protected DigiModel(string modelType) : base(modelType)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bound.
        /// </summary>
        /// <returns><c>true</c> if the instance is bound, otherwise <c>false</c>.</returns>
        public override bool IsBound
        {
            get { return base.IsBound && null != m_footModel; }
        }

        /// <summary>
        /// Gets a value indicating whether this model has data.
        /// </summary>
        public bool HasData
        {
            // The unbound defaults are HasData, IsDirty and IsCompatible returning false, false
            // and true, and FootSide returning None.
            get { return IsBound ? m_footModel.hasData() : false; }
        }

        /// <summary>
        /// Gets or sets the foot side represented by this model.
        /// </summary>
        public Core.ShapeDesign FootSide
        {
            get { return IsBound ? m_footModel.getFootSide() : Core.ShapeDesign.None; }
            set
            {
                if (IsBound) { m_footModel.setFootSide(value); }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the underlying data needs saving.
        /// This flag is also set when the underlying data has been changed.
        /// </summary>
        public bool IsDirty
        {
            get { return IsBound ? m_footModel.isDirty() : false; }
            set
            {
                if (IsBound) { m_footModel.setDirtyState(value); }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance compatible
		/// with *digi.py design models.
        /// </summary>
        /// <value><c>true</c> if this instance is compatible; otherwise, <c>false</c>.</value>
        public bool IsCompatible
        {
            // An unbound model reports itself as compatible, so it never flags an incompatibility.
            get { return IsBound ? m_footModel.isCompatible() : true; }
        }

        /// <summary>
        /// The event args are built once and shared, which avoids an allocation on every native
        /// notification.
        /// </summary>
        static readonly PropertyChangedEventArgs kIsDirtyArgs = PropertyExtensions.CreateEventArgs<DigiModel>(m => m.IsDirty);
        static readonly PropertyChangedEventArgs kIsCompatibleArgs = PropertyExtensions.CreateEventArgs<DigiModel>(m => m.IsCompatible);

        /// <summary>
        /// Resets the object to its original state or value.
        /// </summary>
        public override void Reset()
        {
            if (IsBound) { m_footModel.reset(); }
        }

        /// <summary>
        /// Imports the digitizer data from the specified format reader.
        /// </summary>
        /// <param name="reader">The format reader.</param>
        public void ImportDigiData(GeoFormatReader reader)
        {
            // An unbound model ignores the call, even when the reader is null. The null check
            // applies only once the model is bound.
            if (!IsBound) { return; }
            if (reader == null) { throw new ArgumentNullException("reader"); }

            // The native reader is only valid inside ExecuteRead, so the import has to run within
            // the callback.
            reader.ExecuteRead((I3DFormatReader r) =>
            {
                m_footModel.importDigiData(r);
            });
        }

        /// <summary>
        /// Replaces all data managed by this mesh import instance with data from the specified reader.
        /// </summary>
        /// <param name="reader">The format reader.</param>
        public void ReplaceData(GeoFormatReader reader)
        {
            if (!IsBound) { return; }
            if (reader == null) { throw new ArgumentNullException("reader"); }

            reader.ExecuteRead((I3DFormatReader r) =>
            {
                m_footModel.replaceData(r);
            });
        }

        /// <summary>
        /// Exports the mesh of this foot model to the specified format writer.
        /// </summary>
        /// <param name="writer">The format writer.</param>
        /// <param name="exportMeshType">Type of the mesh to export.</param>
        public void ExportMesh(GeoFormatWriter writer, Core.Model.MeshExportType exportMeshType)
        {
            if (!IsBound) { return; }
            if (writer == null) { throw new ArgumentNullException("writer"); }

            writer.ExecuteWrite((I3DFormatWriter w) =>
            {
                m_footModel.exportMesh(w, exportMeshType);
            });
        }

        /// <summary>
        /// Auto positions the scan, if desired for this model.
        /// </summary>
        public void AutoPosition()
        {
            if (IsBound) { m_footModel.autoPosition(); }
        }

        /// <summary>
        /// Saves the state of this instance to the specified resource accessor.
        /// </summary>
        /// <param name="storage">The instance of a resource accessor.</param>
        public void Save(Core.Resources.IResourceAccessor storage)
        {
            if (IsBound)
            {
                // A new adaptor wraps the storage for each call; the native side sees only the
                // adaptor.
                m_footModel.save(new ComResourceAccessorAdaptor(storage));
            }
        }

        /// <summary>
        /// Loads the state of this instance from the specified resource accessor.
        /// </summary>
        /// <param name="storage">The instance of a resource accessor.</param>
        public void Load(Core.Resources.IResourceAccessor storage)
        {
            if (IsBound)
            {
                m_footModel.load(new ComResourceAccessorAdaptor(storage));
            }
        }

        /// <summary>
        /// Returns the 3D axis-aligned modeling space bounding box
        /// maintained by this foot model.
        /// </summary>
        public Rect3D GetModelingSpace()
        {
            // An unbound model returns Rect3D.Empty rather than throwing.
            return IsBound ? (m_footModel as Core.Engine.IVisualTree).GetModelingSpace().AsRect3D() : Rect3D.Empty;
        }

        /// <summary>
        /// Binds the specified com object to this interop instance.
        /// </summary>
        /// <param name="comObject">The com object to bind.</param>
        /// <param name="controlLifetime">if set to <c>true</c> the interop instance controls the lifetime of the com object.
        /// In that case the object must not be referenced anywhere on the native side.</param>
        public override void Bind(Core.IObject comObject, bool controlLifetime)
        {
            // The base binds first, so ComPointer is valid before the interface cast.
            base.Bind(comObject, controlLifetime);

            // cache interface
            m_footModel = (IFootModel)comObject;

            // attach delegates for model events
            IFootModelEvents events = comObject as IFootModelEvents;
            if (events != null)
            {
                m_isDirtyChangedDelegate = new FootModelDelegate(OnIsDirtyChanged);
                events.attachIsDirtyChanged(m_isDirtyChangedDelegate);
                m_isCompatibleChangedDelegate = new FootModelDelegate(OnIsCompatibleChanged);
                events.attachIsCompatibleChanged(m_isCompatibleChangedDelegate);
            }
        }

        /// <summary>
        /// Unbinds this interop instance.
        /// </summary>
        public override void Unbind()
        {
            if ((m_isDirtyChangedDelegate != null) ||
                (m_isCompatibleChangedDelegate != null))
            {
                // Both detaches go through one cast of ComPointer, which is valid only because
                // this runs before base.Unbind.
                IFootModelEvents events = (this.ComPointer as IFootModelEvents);
                if (m_isDirtyChangedDelegate != null)
                {
                    events.detachIsDirtyChanged(m_isDirtyChangedDelegate);
                    m_isDirtyChangedDelegate = null;
                }

                if (m_isCompatibleChangedDelegate != null)
                {
                    events.detachIsCompatibleChanged(m_isCompatibleChangedDelegate);
                    m_isCompatibleChangedDelegate = null;
                }
            }

            // Once this is cleared, IsBound turns false for this level and every subclass.
            m_footModel = null;

            base.Unbind();
        }

        private void OnIsDirtyChanged(IFootModel model)
        {
            NotifyPropertyChanged(kIsDirtyArgs);
        }

        private void OnIsCompatibleChanged(IFootModel model)
        {
            NotifyPropertyChanged(kIsCompatibleArgs);
        }
    }
}
