using System;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// The server's answer to a request: the operation it answers and the exception it failed with,
    /// or null.
    /// </summary>
    [Serializable]
    public class ResponsePackage : DataPackage
    {
        public ResponsePackage(DataPackage request, Exception error) : base(request.Operation)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }
}
