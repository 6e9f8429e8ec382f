/*
 * Defines an exception that stores an integer error code in its Data dictionary under a private
 * enum key and reads it back through AxError.
 */
using System;
using System.Runtime.Serialization;

namespace Renletec.Activator
{
    [Serializable]
    public class ProtectionException : Exception
    {
        private enum DataKey
        {
            AxError = 1
        }

        public ProtectionException(Int32 axError, String message) : base(message)
        {
            Data.Add(DataKey.AxError, axError);
        }

        public ProtectionException(SerializationInfo info, StreamingContext ctx) : base(info, ctx)
        {
        }

        public Int32 AxError
        {
            // Unboxing needs an Int32 entry; if the key is missing, the null value makes this cast
            // throw.
            get { return (Int32)Data[DataKey.AxError]; }
        }
    }
}
