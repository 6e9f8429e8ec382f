using System;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// The elevated server could not be started, e.g. when elevation was refused.
    /// </summary>
    public class UacException : Exception
    {
        public UacException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
