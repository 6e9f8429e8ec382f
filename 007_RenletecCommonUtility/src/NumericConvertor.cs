/*
 * Converts an arbitrary object to a nullable number of type T and returns null when that is not
 * possible. The constructor asks a private factory for the string parser matching T. Convert
 * passes T values straight through, casts other built-in numeric types with Convert.ChangeType,
 * and sends everything else through the parser as text. Each parser wraps the type's TryParse with
 * NumberStyles.Number, so failed parses become null instead of exceptions.
 */
using System;
using System.Globalization;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// 문자열을 주어진 타입의 숫자 값으로 형 변환하는 클래스
    /// </summary>
    /// <typeparam name="T">결과를 반환할 숫자형 구조체 타입</typeparam>
    public class NumericConvertor<T> where T : struct
    {
        /// <summary>
        /// Shares one stateless parser per numeric type across all NumericConvertor instances with
        /// the same T, and decides which values skip text parsing.
        /// </summary>
        private static class ConverterFactory
        {
            #region Converters
            /// <summary>
            /// Static readonly instances are created once per closed generic type and reused, since
            /// the parsers hold no state.
            /// </summary>
            private static readonly StringToInt32  kInt32   = new StringToInt32();
            private static readonly StringToInt16  kInt16   = new StringToInt16();
            private static readonly StringToInt64  kInt64   = new StringToInt64();
            private static readonly StringToByte   kByte    = new StringToByte();
            private static readonly StringToSByte  kSByte   = new StringToSByte();

            private static readonly StringToUInt32 kUInt32  = new StringToUInt32();
            private static readonly StringToUInt16 kUInt16  = new StringToUInt16();
            private static readonly StringToUInt64 kUInt64  = new StringToUInt64();

            private static readonly StringToFloat  kFloat   = new StringToFloat();
            private static readonly StringToDouble kDouble  = new StringToDouble();
            #endregion

            #region 판정
            /// <summary>
            /// 숫자 여부를 판단하기 위한 메서드
            /// </summary>
            /// <param name="value">검사할 값</param>
            /// <returns>숫자 형식이면 true, 그렇지 않으면 false</returns>
            public static bool IsNumeric(object value) => IsNumeric(Type.GetTypeCode(value.GetType()));

            /// <summary>
            /// 숫자 여부를 판단하기 위한 메서드
            /// </summary>
            /// <param name="typeCode">검사할 값의 .NET 형식 TypeCode</param>
            /// <returns>숫자 형식이면 true, 그렇지 않으면 false</returns>
            public static bool IsNumeric(TypeCode typeCode) => (TypeCode.Double  == typeCode ||
                                                                TypeCode.Single  == typeCode ||
                                                                TypeCode.Int32   == typeCode || TypeCode.UInt32 == typeCode ||
                                                                TypeCode.Int16   == typeCode || TypeCode.UInt16 == typeCode ||
                                                                TypeCode.Int64   == typeCode || TypeCode.UInt64 == typeCode ||
                                                                TypeCode.Byte    == typeCode || TypeCode.SByte  == typeCode);
            #endregion

            #region GetConverter
            /// <summary>
            /// Picks the parser by T's TypeCode. The as cast turns the concrete parser into the
            /// interface for T, so T = int yields kInt32 as IStringToNumericConverter&lt;int&gt;.
            /// </summary>
            public static IStringToNumericConverter<UT> GetConverter<UT>() where UT : struct
            {
                // For an enum T, GetTypeCode reports the underlying type. The matching parser
                // implements the interface for that underlying type, not for T, so the as cast
                // yields null.
                switch(Type.GetTypeCode(typeof(UT)))
                {
                    case TypeCode.Single:                                       return kFloat           as IStringToNumericConverter<UT>;
                    case TypeCode.Double:                                       return kDouble          as IStringToNumericConverter<UT>;
                    case TypeCode.Int32:                                        return kInt32           as IStringToNumericConverter<UT>;
                    case TypeCode.Int16:                                        return kInt16           as IStringToNumericConverter<UT>;
                    case TypeCode.Int64:                                        return kInt64           as IStringToNumericConverter<UT>;
                    case TypeCode.UInt32:                                       return kUInt32          as IStringToNumericConverter<UT>;
                    case TypeCode.UInt16:                                       return kUInt16          as IStringToNumericConverter<UT>;
                    case TypeCode.UInt64:                                       return kUInt64          as IStringToNumericConverter<UT>;
                    case TypeCode.Byte:                                         return kByte            as IStringToNumericConverter<UT>;
                    case TypeCode.SByte:                                        return kSByte           as IStringToNumericConverter<UT>;

                    // Types with no parser, such as decimal or DateTime, get null, and every
                    // Convert call on that instance then returns null.
                    default:                                                    return null;
                }                             
            }      
            #endregion
        }

        #region inner interface and classes
        /// <summary>
        /// Parsers report failure as null rather than throwing, which lets Convert return their
        /// result unchanged.
        /// </summary>
        private interface IStringToNumericConverter<U> where U : struct
        {
            U? Convert(string value, IFormatProvider formatProvider);
        }

        private class StringToInt32 : IStringToNumericConverter<int>
        {
            public int? Convert(string value, IFormatProvider formatProvider)
            {
                // NumberStyles.Number accepts surrounding white space, a leading or trailing sign,
                // thousands separators and a decimal point. With en-US, "1,234" parses to 1234 and
                // "12-" to -12. "12.00" parses to 12, but "12.5" fails because integer parsing
                // needs the fractional digits to be zero.
                if( ! int.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToInt16 : IStringToNumericConverter<short>
        {
            public short? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! short.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToInt64 : IStringToNumericConverter<long>
        {
            public long? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! long.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToUInt32 : IStringToNumericConverter<uint>
        {
            public uint? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! uint.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToUInt16 : IStringToNumericConverter<ushort>
        {
            public ushort? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! ushort.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToUInt64 : IStringToNumericConverter<ulong>
        {
            public ulong? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! ulong.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }


        private class StringToFloat : IStringToNumericConverter<float>
        {
            public float? Convert(string value, IFormatProvider formatProvider)
            {
                if(null == value)
                    return null;

                // The supplied format provider is ignored. Commas become dots and the text is
                // parsed with the invariant culture, so "1,5" gives 1.5. However, "1,234.5"
                // becomes "1.234.5" and fails to parse.
                if( ! float.TryParse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var result))
                    return null;
                return result;
            }
        }

        private class StringToDouble : IStringToNumericConverter<double>
        {
            public double? Convert(string value, IFormatProvider formatProvider)
            {
                if(null == value)
                    return null;

                // Same comma-to-dot rule as the float parser, so "2,25" gives 2.25 regardless of
                // the caller's culture.
                if( ! double.TryParse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var result))
                    return null;
                return result;
            }
        }

        private class StringToByte : IStringToNumericConverter<byte>
        {
            public byte? Convert(string value, IFormatProvider formatProvider)
            {
                // Out-of-range text such as "300" fails TryParse and returns null instead of
                // overflowing.
                if( ! byte.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }

        private class StringToSByte : IStringToNumericConverter<sbyte>
        {
            public sbyte? Convert(string value, IFormatProvider formatProvider)
            {
                if( ! sbyte.TryParse(value, NumberStyles.Number, formatProvider, out var result))
                    return null;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Set once in the constructor; null when T has no parser.
        /// </summary>
        IStringToNumericConverter<T> m_converter;

        public NumericConvertor()
            => m_converter = ConverterFactory.GetConverter<T>();

        /// <summary>
        /// 문자열을 숫자로 변환하는 메서드
        /// </summary>
        /// <param name="value">숫자로 변경할 문자열(\s*(+-)?[0-9]+\s*).</param>
        /// <param name="formatProvider">숫자 형식을 나타내는 개체</param>
        /// <returns>변환된 숫자</returns>
        public T? Convert(object value, IFormatProvider formatProvider)
        {
            // A null input or an unsupported T short-circuits to null before any type checks run.
            if (null == value || null == m_converter)
                return null;

            // A boxed value already of type T is unboxed directly, without any parsing or culture
            // handling.
            if (value is T)
                return (T) value;

            if (value is T?)
                return (T?) value;

            // Other built-in numeric types go through Convert.ChangeType, which rounds to even and
            // throws on overflow. For T = int, 2.5 becomes 2, and for T = byte, 300 throws
            // OverflowException instead of returning null.
            if (ConverterFactory.IsNumeric(value))
                return (T) System.Convert.ChangeType(value, typeof(T));

            string v;
            // Anything else, including decimal (not in IsNumeric), is turned into text. For T =
            // int, 3m becomes "3" and then 3.
            if (value is string)    v = (string) value;
            else                    v = value.ToString();

            // The format provider only affects the integer parsers; the float and double parsers
            // always use the invariant culture.
            return m_converter.Convert(v, formatProvider);
        }

        /// <summary>
        /// CultureInfo.CurrentUICulture의 숫자 형식으로 문자열을 숫자로 변환하는 메서드
        /// </summary>
        /// <param name="value">숫자로 변경할 문자열(\s*(+-)?[0-9]+\s*).</param>
        /// <returns>변환된 숫자</returns>
        public T? Convert(object value)
            => Convert(value, CultureInfo.CurrentUICulture);
    }
}
