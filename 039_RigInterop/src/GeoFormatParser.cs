using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    /// <summary>
    /// Base class for a parser factory.
    /// </summary>
    public abstract class GeoFormatParser : InteropObject
    {
        private object m_comObject;
        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected GeoFormatParser(object obj)
        {
            m_comObject = obj;
            // The content selector is optional. It stays null when the COM object does not
            // implement it.
            ComContentSelectorPointer = obj as Com.I3DContentSelector;
            // This is a static event subscription, kept for the life of the parser.
            PluginManager.ManagerStateChanged += OnPluginManagerStateChanged;
        }

        /// <summary>
        /// The COM content selector pointer if any.
        /// </summary>
        internal Com.I3DContentSelector ComContentSelectorPointer { get; private set; }

        /// <summary>
        /// Enumerate content.
        /// </summary>
        /// <returns>List of available content.</returns>
        public IEnumerable<string> EnumContent()
        {
            // Returns an empty sequence when the object has no content selector. It can still
            // return null if the native enumeration gives no iterator. The ToArray call walks the
            // whole iterator, so the iterator gets released.
            return ComContentSelectorPointer == null ? kEmptyList : ComContentSelectorPointer.enumerateContent()?.ToEnumerble()?.ToArray();
        }

        /// <summary>
        /// Tages a selected content and prepares the parser for parsing it.
        /// </summary>
        /// <param name="contentUri">The URI of the content enumerated by <see cref="EnumContent"/>.</param>
        /// <returns>True if the parser was prepared for parsing the content, otherwise false.</returns>
        public bool SelectContent(string contentUri)
        {
            // Returns false only when selection is unsupported. True means the call was forwarded,
            // not that the content exists.
            if (ComContentSelectorPointer == null)
            { return false; }

            ComContentSelectorPointer.selectContent(contentUri);
            return true;
        }

        /// <summary>
        /// Disposes the underlying COM resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PluginManager.ManagerStateChanged -= OnPluginManagerStateChanged;
            ComContentSelectorPointer = null;
            m_comObject = null;
        }

        /// <summary>
        /// Disposes the COM object when the RIG is closed down.
        /// </summary>
        private void OnPluginManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale)
            {
                // The reference is saved before Dispose clears the field, so it can still be
                // released afterwards.
                var obj = m_comObject;
                Dispose(true);

                if (obj != null)
                {
                    // FinalReleaseComObject drops every runtime-callable-wrapper reference. Any
                    // other managed holder of this object then loses it too.
                    Marshal.FinalReleaseComObject(obj);
                    obj = null;
                }
            }
        }

        /// <summary>
        /// List representing an empty state of EnumContent().
        /// </summary>
        private static readonly IEnumerable<string> kEmptyList = Enumerable.Empty<string>();
    }
}
