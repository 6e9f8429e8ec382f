using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Class that represents a mesh import.
    /// </summary>
    /// <seealso cref="Rig.Interop.ModelBase" />
    public class MeshImportModel : ModelBase
    {
        /// <summary>
        /// Cached typed view of the bound COM object; it is null when unbound.
        /// </summary>
        private IMeshImport m_meshImport = null;
        private ToolEventDelegate m_toolCycleEvent = null;

        /// <summary>
        /// Raised when a tool cycle has been finished within this model.
        /// </summary>
        public event EventHandler<ToolEventArgs> ToolCycleFinished;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeshImportModel"/> class.
        /// </summary>
        public MeshImportModel() : base("rigmd://class/mesh_import")
        {
        }

        /// <summary>
        /// Gets a value indicating whether this model has data.
        /// </summary>
        public bool HasData
        {
            get { return IsBound ? m_meshImport.hasData() : false; }
        }

        /// <summary>
        /// Loads the mesh from the specified format reader.
        /// </summary>
        /// <param name="reader">The format reader.</param>
        public void Load(GeoFormatReader reader)
        {
            if (!IsBound) { return; }
            if (reader == null) { throw new ArgumentNullException("reader"); }

            reader.ExecuteRead((I3DFormatReader r) =>
            {
                m_meshImport.load(r);
            });
        }

        /// <summary>
        /// Saves the mesh to the specified format writer.
        /// </summary>
        /// <param name="writer">The format writer.</param>
        public void Save(GeoFormatWriter writer)
        {
            if (!IsBound) { return; }
            if (writer == null) { throw new ArgumentNullException("writer"); }

            writer.ExecuteWrite((I3DFormatWriter w) =>
            {
                m_meshImport.save(w);
            });
        }

        /// <summary>
        /// Resets the object to its original state or value.
        /// </summary>
        public override void Reset()
        {
            if (IsBound) { m_meshImport.reset(); }
        }

        /// <summary>
        /// The base binds first. The tool cycle delegate is then held in a field, so it lives as
        /// long as the native subscription.
        /// </summary>
        public override void Bind(Core.IObject comObject, bool controlLifetime)
        {
            base.Bind(comObject, controlLifetime);

            // cache interface
            m_meshImport = (IMeshImport)comObject;

            // attach delegates for model events
            IToolInteropEvents events = comObject as IToolInteropEvents;
            if (events != null)
            {
                m_toolCycleEvent = new ToolEventDelegate(InternalToolCycleFinished);
                events.attachToolCycleFinished(m_toolCycleEvent);
            }
        }

        /// <summary>
        /// Detaching needs ComPointer, so this must run before base.Unbind.
        /// </summary>
        public override void Unbind()
        {
            // release delegates
            if (m_toolCycleEvent != null)
            {
                (this.ComPointer as IToolInteropEvents).detachToolCycleFinished(m_toolCycleEvent);
                m_toolCycleEvent = null;
            }

            m_meshImport = null;

            base.Unbind();
        }

        /// <summary>
        /// Native callback for a finished tool cycle; the tool id is forwarded unchanged to managed
        /// subscribers.
        /// </summary>
        private void InternalToolCycleFinished(int toolId)
        {
            ToolCycleFinished?.Invoke(this, new ToolEventArgs(toolId));
        }
    }
}
