using System;

namespace Renletec.Common.Utility.Mapi
{
    /// <summary>
    /// The mail client refused the message; Error holds the Simple MAPI error code.
    /// </summary>
    public class MapiException : Exception
    {
        public MapiException(int error) : base(string.Format("MAPISendMail failed with error {0}.", error))
        {
            Error = error;
        }

        public int Error { get; }
    }
}
