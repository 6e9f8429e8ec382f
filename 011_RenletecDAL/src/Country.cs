/*
 * Represents a country by name and code, built directly or from a RegionInfo, which supplies the
 * English name and the two-letter ISO region code. Equality looks only at Code and ignores case,
 * so two instances with different names but the same code are equal. The hash uses Code under the
 * same case-insensitive current-culture rule, so hashed collections agree with Equals.
 */
using System;
using System.Globalization;

namespace Renletec.DAL
{
    public class Country : IEquatable<Country>
    {
        public Country()
        {
        }

        public Country(String name, String code)
        {
            Name = name;
            Code = code;
        }

        public Country(RegionInfo regionInfo)
        {
            Name = regionInfo.EnglishName;
            Code = regionInfo.TwoLetterISORegionName;
        }

        public string Name { get; internal set; }

        public String Code { get; internal set; }

        #region IEquatable<Country> Members

        public bool Equals(Country other)
        {
            if(Object.ReferenceEquals(this, other))
            {
                return true;
            }
            else if(other == null)
            {
                return false;
            }
            else
            {
                return String.Compare(Code, other.Code, true) == 0;
            }
        }

        #endregion

        public override bool Equals(Object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            else if (!(obj is Country))
            {
                return false;
            }
            else
            {
                // obj is known to be a Country here, so the cast cannot yield null.
                return Equals(obj as Country);
            }
        }

        public override int GetHashCode()
        {
            // A null Code hashes to 0, and Equals treats two null codes as equal because
            // String.Compare orders null equal to null.
            return Code == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(Code);
        }
    }
}
