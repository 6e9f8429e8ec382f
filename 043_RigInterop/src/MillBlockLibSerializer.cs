using System.IO;
using Rig.Interop.Com;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    /// <summary>
    /// Serializer class to save and load milling blocks and associated previews as defined by the resource library.
    /// </summary>
    /// <seealso cref="Rig.Interop.Resources.RigSerializableResourceInstanceBase" />
    public class MillBlockLibSerializer : RigSerializableResourceInstanceBase
    {
        /// <summary>
        /// Instantiates a MillBlockLibSerializer instance.
        /// </summary>
        /// <param name="comObject">ComObject to wrap.</param>
        internal MillBlockLibSerializer(INativeSerializableResource comObject) : base(comObject as Core.IObject) { }

        /// <summary>
        /// Size property of the milling block from binary model file.
        /// </summary>
        public double Size
        {
            // Reads and writes go straight through to the native property store; nothing is cached
            // here.
            get { return Properties.Value<double>("millblock/size"); }
            set { Properties.Value<double>("millblock/size", value); }
        }

		/// <summary>
		/// Render property of the millblocks from binary model file.
		/// </summary>
		public bool Render
        {
			get { return Properties.Value<bool>("millblock/render"); }
			set { Properties.Value<bool>("millblock/render", value); }
		}

		/// <summary>
		/// Sets the image data for a specified image file format from a stream instance.
		/// </summary>
		/// <param name="format">Format of the data (e.g. .png, .jpg)</param>
		/// <param name="data">Image data stream.</param>
		public void SetPreview(string format, Stream data)
        {
            // Objects without preview support silently ignore the call.
            if (!(ComPointer is INativeResourcePreviewEditor editor)) { return; }

            editor.setPreview(format, new StreamAdaptor(data));
        }
    }
}
