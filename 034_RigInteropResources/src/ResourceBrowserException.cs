/*
 * Exception types that the resource browser raises when a library cannot be added; each carries
 * the library that was being added. The base class has only protected constructors, so callers
 * throw one of the two subclasses, each with a fixed message and an optional inner exception.
 */
using Rig.Interop.Core.Resources;
using System;

namespace Rig.Interop.Resources
{
    [Serializable]
    public class ResourceBrowserException : Exception
    {
        protected ResourceBrowserException(IResourceLibrary library, string message)
            : base(message)
        {
            Library = library;
        }

        protected ResourceBrowserException(IResourceLibrary library, string message, Exception innerException)
            : base(message, innerException)
        {
            Library = library;
        }
        /// <summary>
        /// Set from the constructor argument; the protected setter lets subclasses replace it.
        /// </summary>
        public IResourceLibrary Library { get; protected set; }
    }

    [Serializable]
    public class InvalidLibraryIdentityException : ResourceBrowserException
    {
        public InvalidLibraryIdentityException(IResourceLibrary library)
            : base(library, "Invalid library identity.")
        { }
        public InvalidLibraryIdentityException(IResourceLibrary library, Exception innerException)
            : base(library, "Invalid library identity.", innerException)
        { }
    }

    [Serializable]
    public class LibraryAlreadyExistsException : ResourceBrowserException
    {
        public LibraryAlreadyExistsException(IResourceLibrary library)
            : base (library, "Library already exists.")
        { }
        public LibraryAlreadyExistsException(IResourceLibrary library, Exception innerException)
            : base(library, "Library already exists.", innerException)
        { }
    }
}
