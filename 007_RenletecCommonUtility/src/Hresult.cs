/*
 * Holds a 32-bit HRESULT-style value as an unsigned integer and lets callers read or rewrite its
 * code, facility and severity bit fields in place. Each setter masks the incoming value to its
 * field width and leaves the other bits untouched.
 */
namespace Renletec.Common.Utility
{
    public struct Hresult
    {
        public const int FACILITY_NULL = 0;
        public const int FACILITY_RPC = 1;
        public const int FACILITY_DISPATCH = 2;
        public const int FACILITY_STORAGE = 3;
        public const int FACILITY_ITF = 4;
        public const int FACILITY_WIN32 = 7;
        public const int FACILITY_WINDOWS = 8;
        public const int FACILITY_SSPI = 9;

        public const int SEVERITY_SUCCESS = 0;
        public const int SEVERITY_INFO = 1;
        public const int SEVERITY_WARNING = 2;
        public const int SEVERITY_ERROR = 3;

        private uint m_hrValue;

        public Hresult(Hresult hr)         { m_hrValue = hr.m_hrValue; }
        public Hresult(int hr)             { m_hrValue = (uint)hr;     }
        public Hresult(uint hr)            { m_hrValue = hr;           }

        public int Code
        {
            get => (int)(m_hrValue & 0xffff);
            set => m_hrValue = (m_hrValue & 0xffff0000) | (uint)(value & 0xffff); 
        }

        public int Facility
        {
            // Facility occupies bits 16–28, so for 0x80070005 this reads 7, Code reads 5 and
            // Severity reads 1.
            get => (int)((m_hrValue >> 0x10) & 0x1fff);
            // The mask keeps bits 29–31 and the low 16 bits, so only the facility field is
            // replaced.
            set => m_hrValue = (m_hrValue & 0xE000FFFF) | (uint)((value & 0x1fff) << 0x10);
        }

        public int Severity
        {
            get => (int)((m_hrValue >> 0x1f) & 0x1);
            set => m_hrValue = (m_hrValue & 0x7FFFFFFF) | (uint)((value & 0x1) << 0x1f);
        }

        public int Value
        {
            get => (int)m_hrValue;
            set => m_hrValue = (uint)value;
        }

        /// <summary>
        /// Any non-negative value counts as success, because the severity bit is the sign bit of
        /// the signed value.
        /// </summary>
        public static bool Succeeded(int value) => value >= 0;  // S_OK == 0, S_FALSE == 1
    }
}
