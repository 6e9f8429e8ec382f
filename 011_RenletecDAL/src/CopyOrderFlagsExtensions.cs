using System;

namespace Renletec.DAL
{
    /// <summary>
    /// Flag helpers working on the low 16 bits of CopyOrderFlags.
    /// </summary>
    public static class CopyOrderFlagsExtensions
    {
        /// <summary>
        /// Tests if the specified group of flags is set completely.
        /// </summary>
        /// <param name="value">The value with all flags.</param>
        /// <param name="testValue">The group of flags which are tested.</param>
        /// <returns>True if ALL flags in 'testValue' are also set in 'value'.</returns>
        public static bool ToBool(this CopyOrderFlags value, CopyOrderFlags testValue)
        {
            // to maintain extendibility, more bits might be set in testValue than in value
            return (UInt16)testValue == ((UInt16)value & (UInt16)testValue);
        }

        /// <summary>
        /// Sets or clears the setValue bits; for example value 0b0110 with set false and setValue
        /// 0b0010 gives 0b0100.
        /// </summary>
        public static CopyOrderFlags FromBool(this CopyOrderFlags value, bool set, CopyOrderFlags setValue)
        {
            // Clearing masks out only the given bits and keeps all others.
            if (!set)
                return (CopyOrderFlags)((UInt16)value & (UInt16)~(UInt16)setValue);
            return value | setValue;
        }
    }
}
