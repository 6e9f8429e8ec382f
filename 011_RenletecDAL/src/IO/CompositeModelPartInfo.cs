/*
 * Holds a part's name and location and doubles as its own equality comparer, so any instance can
 * be handed to dictionaries or set operations to treat two parts as equal when both strings match
 * regardless of case.
 */
using System;
using System.Collections.Generic;

namespace Renletec.DAL.IO
{
    /// <summary>
    /// Represents info about an actual part found in a composite resource.
    /// </summary>
    public class CompositeModelPartInfo : IEqualityComparer<CompositeModelPartInfo>
    {
        #region Members

        public string PartLocation;
        public string PartName;

        #endregion

        #region Construction

        public CompositeModelPartInfo()
        {
            this.PartLocation = string.Empty;
            this.PartName = string.Empty;
        }

        public CompositeModelPartInfo(string partLocation, string partName)
        {
            this.PartLocation = partLocation;
            this.PartName = partName;
        }

        #endregion

        #region Implementation of IEqualityComparer<T>

        /// <summary>
        /// Only the two arguments are compared; the fields of the instance acting as comparer play
        /// no role.
        /// </summary>
        public bool Equals(CompositeModelPartInfo x, CompositeModelPartInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.PartName, y.PartName, StringComparison.OrdinalIgnoreCase) && 
                string.Equals(x.PartLocation, y.PartLocation, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(CompositeModelPartInfo obj)
        {
            if (obj is null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Null fields hash as empty strings, the case-insensitive comparer keeps the hash in
            // line with Equals, and the 397 multiplier stops a swapped name and location from
            // always hashing alike.
            return (StringComparer.OrdinalIgnoreCase.GetHashCode(obj.PartName ?? string.Empty) * 397) ^
                StringComparer.OrdinalIgnoreCase.GetHashCode(obj.PartLocation ?? string.Empty);
        }

        #endregion
    }
}
