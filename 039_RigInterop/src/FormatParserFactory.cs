using System;

namespace Rig.Interop
{
    /// <summary>
    /// Class providing format parser details.
    /// </summary>
    public abstract class FormatParserFactory : InteropObject
    {
        /// <summary>
        /// Gets the type of the facotry. Gets implemented in the derived classes.
        /// </summary>
        public string TypeName { get; protected set; }

        /// <summary>
        /// Gets the file filter extensions.
        /// </summary>
        public Tuple<string, string> FileFilter { get; protected set; }

        /// <summary>
        /// Gets the name of the file format.
        /// </summary>
        public string Name { get { return FileFilter.Item1; } }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        public string FileExtensions { get { return FileFilter.Item2; } }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected FormatParserFactory()
        { }

        /// <summary>
        /// Creates a settins (key/value store) object for all parsers. In order to delete the object call dispose.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If parser capabilities don't match.</exception>
        public abstract PropertyManager CreateSettings();

    }
}
