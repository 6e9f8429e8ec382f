using System;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// A request sent over the pipe to the elevated server.
    /// </summary>
    [Serializable]
    public class DataPackage
    {
        public DataPackage(UacOperations operation)
        {
            Operation = operation;
        }

        public UacOperations Operation { get; set; }
    }
}
