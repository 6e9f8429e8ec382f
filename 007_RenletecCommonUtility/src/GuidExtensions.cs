using System;
using System.Text;

namespace Renletec.Common.Utility
{
    public static class GuidExtensions
    {
        private const string kDigits = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

        /// <summary>
        /// The 128 bits of the Guid written with 32 digits, 5 bits each: 26 characters instead
        /// of 32 hex digits.
        /// </summary>
        public static string Compress32(this Guid guid)
        {
            var builder = new StringBuilder(26);
            int buffer = 0, bits = 0;
            foreach (var b in guid.ToByteArray())
            {
                buffer = (buffer << 8) | b;
                for (bits += 8; bits >= 5; )
                {
                    bits -= 5;
                    builder.Append(kDigits[(buffer >> bits) & 31]);
                }
            }
            if (bits > 0)
                builder.Append(kDigits[(buffer << (5 - bits)) & 31]);
            return builder.ToString();
        }

        /// <summary>
        /// A missing Guid sorts before any value.
        /// </summary>
        public static int CompareTo(Guid? x, Guid? y) => Nullable.Compare(x, y);
    }
}
