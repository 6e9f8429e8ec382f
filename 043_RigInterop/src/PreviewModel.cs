using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Class that represents a model that only shows loaded geometry, as used for rendering
    /// previews.
    /// </summary>
    /// <seealso cref="Rig.Interop.ModelBase" />
    public class PreviewModel : ModelBase
    {
        /// <summary>
        /// Cached typed view of the bound COM object; it is null when unbound.
        /// </summary>
        private IPreviewModel m_preview = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewModel"/> class.
        /// </summary>
        public PreviewModel() : base("rigmd://class/preview")
        {
        }

        /// <summary>
        /// Loads the geometry from the specified format reader.
        /// </summary>
        /// <param name="reader">The format reader.</param>
        public void Load(GeoFormatReader reader)
        {
            if (!IsBound) { return; }
            if (reader == null) { throw new ArgumentNullException("reader"); }

            reader.ExecuteRead((I3DFormatReader r) =>
            {
                m_preview.load(r);
            });
        }

        /// <summary>
        /// Resets the object to its original state or value.
        /// </summary>
        public override void Reset()
        {
            if (IsBound) { m_preview.reset(); }
        }

        public override void Bind(Core.IObject comObject, bool controlLifetime)
        {
            base.Bind(comObject, controlLifetime);

            // cache interface
            m_preview = (IPreviewModel)comObject;
        }

        public override void Unbind()
        {
            m_preview = null;

            base.Unbind();
        }
    }
}
