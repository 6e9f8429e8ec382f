using System;
using System.Runtime.Serialization;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// The elevated server could not be started, e.g. when elevation was refused.
    /// </summary>
    [Serializable]
    public class UacException : Exception
    {
        public UacException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected UacException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
