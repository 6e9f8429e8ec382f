using System;
using Prism.Events;

namespace Renletec.Infrastructure.CommandLine
{
    /// <summary>
    /// Defines <see cref="EventArgs"/> for <see cref="OpenFileEvent"/> objects.
    /// </summary>
    public sealed class OpenFileEventArgs : EventArgs
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenFileEventArgs"/> class.
        /// </summary>
        /// <param name="filePath">File to open.</param>
        public OpenFileEventArgs(string filePath)
        {
            // The path is stored as given, without any existence check.
            FilePath = filePath; 
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the file to open.
        /// </summary>
        public string FilePath { get; private set; }

        #endregion
    }

    /// <summary>
    /// An event object for opening a file.
    /// </summary>
    public sealed class OpenFileEvent : PubSubEvent<OpenFileEventArgs>
    {
        // contains nothing
    }
}
